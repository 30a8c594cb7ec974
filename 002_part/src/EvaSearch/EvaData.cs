namespace EvaSearch
{
  /// <summary>
  /// One rating entry: Flag (0–13) is the grade and role (see EvaStat.indexes), ID the rater.
  /// </summary>
  public class EvaData
  {
    public int Flag;
    public string ID;
  }
}
