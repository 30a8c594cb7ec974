/*
 * Tallies a user's feedback ratings into one counter array, either by scraping counts and
 * percentages from a profile page's HTML or by counting a list of EvaData entries. The derived
 * properties turn that array into net scores, positive percentages and good/normal/bad totals.
 * GetHtml1 writes them into an HTML template. Both constructors swallow every exception, so a page
 * or list that fails partway leaves the counts filled in so far and zeros everywhere else.
 */
using System;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Collections;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32;
using ヤフオク_取引管理アプリ.Properties;

namespace EvaSearch
{
  public class EvaStat
  {
    /// <summary>
    /// Maps an EvaData.Flag value (0–13) to a grade slot in Count. Each even/odd pair shares a
    /// slot, and the low bit picks the role instead. -1 has no grade slot and is not counted.
    /// </summary>
    private static int[] indexes = new int[14]
    {
      3,
      3,
      2,
      2,
      1,
      1,
      -1,
      -1,
      4,
      4,
      -1,
      -1,
      0,
      0
    };
    /// <summary>
    /// The indexes are [role, window, grade]. Window 0 counts the first 100 distinct IDs, 1 the
    /// first 1000, 2 every distinct ID, and 3 every entry including repeats. Grades 0–1 add to the
    /// net score, 3–4 subtract from it, and 2 is neutral.
    /// </summary>
    public int[,,] Count = new int[2, 4, 5];
    /// <summary>
    /// A value of -1 means no percentage was read from HTML, so the getters compute one from Count
    /// instead.
    /// </summary>
    private double[] rate = new double[3]
    {
      -1.0,
      -1.0,
      -1.0
    };

    /// <summary>
    /// Counts every non-neutral rating for role 0 in the all-distinct window. It is the denominator
    /// for the percentages.
    /// </summary>
    private int don1 => this.Count[0, 2, 0] + this.Count[0, 2, 1] + this.Count[0, 2, 3] + this.Count[0, 2, 4];

    private int don2 => this.Count[1, 2, 0] + this.Count[1, 2, 1] + this.Count[1, 2, 3] + this.Count[1, 2, 4];

    public int Eva => this.Eva1 + this.Eva2;

    public int Eva1 => this.Count[0, 2, 0] + this.Count[0, 2, 1] - this.Count[0, 2, 3] - this.Count[0, 2, 4];

    public int Eva2 => this.Count[1, 2, 0] + this.Count[1, 2, 1] - this.Count[1, 2, 3] - this.Count[1, 2, 4];

    public double Rate
    {
      get
      {
        if (this.rate[0] != -1.0)
          return this.rate[0];
        // For example, 9 positive and 1 negative ratings give 9 * 100 / 10 = 90.0. With no
        // non-neutral ratings the result is 0 rather than a division by zero.
        return this.don1 + this.don2 == 0 ? 0.0 : (double) (this.Count[0, 2, 0] + this.Count[0, 2, 1] + this.Count[1, 2, 0] + this.Count[1, 2, 1]) * 100.0 / (double) (this.don1 + this.don2);
      }
    }

    public double Rate1
    {
      get
      {
        if (this.rate[1] != -1.0)
          return this.rate[1];
        return this.don1 == 0 ? 0.0 : (double) (this.Count[0, 2, 0] + this.Count[0, 2, 1]) * 100.0 / (double) this.don1;
      }
    }

    public double Rate2
    {
      get
      {
        if (this.rate[2] != -1.0)
          return this.rate[2];
        return this.don2 == 0 ? 0.0 : (double) (this.Count[1, 2, 0] + this.Count[1, 2, 1]) * 100.0 / (double) this.don2;
      }
    }

    /// <summary>
    /// The "1" totals use the 100-ID window and the "2" totals use the 1000-ID window, with both
    /// roles added together.
    /// </summary>
    public int Good1 => this.Count[0, 0, 0] + this.Count[0, 0, 1] + this.Count[1, 0, 0] + this.Count[1, 0, 1];

    public int Good2 => this.Count[0, 1, 0] + this.Count[0, 1, 1] + this.Count[1, 1, 0] + this.Count[1, 1, 1];

    public int Nor1 => this.Count[0, 0, 2] + this.Count[1, 0, 2];

    public int Nor2 => this.Count[0, 1, 2] + this.Count[1, 1, 2];

    public int Bad1 => this.Count[0, 0, 3] + this.Count[0, 0, 4] + this.Count[1, 0, 3] + this.Count[1, 0, 4];

    public int Bad2 => this.Count[0, 1, 3] + this.Count[0, 1, 4] + this.Count[1, 1, 3] + this.Count[1, 1, 4];

    public EvaStat(string html)
    {
      try
      {
        // The three groups capture the text between the page's title markers, split at the
        // headings for the recent and overall breakdowns. Each count below is then picked by its
        // position in the matches for its section.
        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(html, "<!--\nTITLE\n-->((?:.|\n)+?)<b><small>直近の評価の内訳</small></b>((?:.|\n)+?)<b>総合評価の内訳</b>((?:.|\n)+?)<!--\nTITLE\n-->");
        MatchCollection totals = System.Text.RegularExpressions.Regex.Matches(match.Groups[1].Value, "[<td align=\"center\">|<font size=\"5\">](\n)?([0-9.,\\-]+)\\s?%?(\n\\s+)?(</font>)?</td>");
        // Commas are removed so "1,234" converts to 1234. If the page does not match, indexing
        // into an empty match set throws, and the counts stay zero.
        this.Count[0, 2, 0] = Convert.ToInt32(totals[1].Groups[2].Value.Replace(",", ""));
        this.Count[1, 2, 0] = Convert.ToInt32(totals[2].Groups[2].Value.Replace(",", ""));
        // A failed parse sets the rate to 0, not -1, so the value read from the page is still used
        // instead of being computed.
        double.TryParse(totals[3].Groups[2].Value.Replace(",", ""), out this.rate[0]);
        double.TryParse(totals[4].Groups[2].Value.Replace(",", ""), out this.rate[1]);
        double.TryParse(totals[5].Groups[2].Value.Replace(",", ""), out this.rate[2]);
        MatchCollection recent = System.Text.RegularExpressions.Regex.Matches(match.Groups[2].Value, "[<small>|<font color=\"#FF0000\">]([0-9.,]+)(</font>)?</small>");
        this.Count[0, 0, 0] = Convert.ToInt32(recent[3].Groups[1].Value.Replace(",", ""));
        this.Count[0, 1, 0] = Convert.ToInt32(recent[4].Groups[1].Value.Replace(",", ""));
        this.Count[0, 0, 2] = Convert.ToInt32(recent[8].Groups[1].Value.Replace(",", ""));
        this.Count[0, 1, 2] = Convert.ToInt32(recent[9].Groups[1].Value.Replace(",", ""));
        this.Count[0, 0, 4] = Convert.ToInt32(recent[13].Groups[1].Value.Replace(",", ""));
        this.Count[0, 1, 4] = Convert.ToInt32(recent[14].Groups[1].Value.Replace(",", ""));
        MatchCollection overall = System.Text.RegularExpressions.Regex.Matches(match.Groups[3].Value, "[：|（]([0-9.,]+)[人|件]");
        this.Count[0, 3, 0] = Convert.ToInt32(overall[1].Groups[1].Value.Replace(",", ""));
        this.Count[0, 3, 2] = Convert.ToInt32(overall[3].Groups[1].Value.Replace(",", ""));
        this.Count[0, 3, 4] = Convert.ToInt32(overall[5].Groups[1].Value.Replace(",", ""));
      }
      catch
      {
      }
    }

    public EvaStat(System.Collections.ArrayList list)
    {
      try
      {
        System.Collections.ArrayList ids = new System.Collections.ArrayList();
        int distinct = 0;
        foreach (EvaData evaData in list)
        {
          // An odd Flag goes to role 0 and an even one to role 1.
          int role = (evaData.Flag & 1) == 1 ? 0 : 1;
          int index = EvaStat.indexes[evaData.Flag];
          if (index < 0)
            continue;
          bool seen = false;
          foreach (string id in ids)
            seen |= string.Equals(id, evaData.ID, StringComparison.CurrentCultureIgnoreCase);
          // A linear, case-insensitive scan decides whether the ID is new. The ID "auction_master"
          // is counted as new every time it appears.
          if (!seen || evaData.ID.Equals("auction_master"))
          {
            // distinct goes up only for new IDs, so these windows follow list order. The 101st new
            // ID lands only in windows 1 and 2.
            if (distinct < 100)
              ++this.Count[role, 0, index];
            if (distinct < 1000)
              ++this.Count[role, 1, index];
            ++this.Count[role, 2, index];
            ids.Add(evaData.ID);
            ++distinct;
          }
          // Repeats still count here, so window 3 can exceed window 2. A Flag outside 0–13 throws
          // on the lookup, and the remaining entries are skipped.
          ++this.Count[role, 3, index];
        }
      }
      catch
      {
      }
    }

    public string GetHtml1(int page)
    {
      string html1 = Resources.eva1;
      try
      {
        // A rate read from HTML marks the "all" view as the current one and links to the paged
        // view. Otherwise the paged view is current and the "all" view is the link.
        if (this.rate[0] != -1.0)
        {
          html1 = html1.Replace("[[page1]]", "(すべて)");
          html1 = html1.Replace("[[page2]]", string.Format("<a href=\"./page\">({0:#,0} ページまで)</a>", page));
        }
        else
        {
          html1 = html1.Replace("[[page1]]", string.Format("({0:#,0} ページまで)", page));
          html1 = html1.Replace("[[page2]]", "<a href=\"./all\">(すべて)</a>");
        }
        // "#,0" adds thousands separators (12345 becomes "12,345") and "0.0" rounds to one decimal
        // (98.76 becomes "98.8").
        html1 = html1.Replace("[[eva]]", this.Eva.ToString("#,0"));
        html1 = html1.Replace("[[eva1]]", this.Eva1.ToString("#,0"));
        html1 = html1.Replace("[[eva2]]", this.Eva2.ToString("#,0"));
        html1 = html1.Replace("[[rate]]", this.Rate.ToString("0.0"));
        html1 = html1.Replace("[[rate1]]", this.Rate1.ToString("0.0"));
        html1 = html1.Replace("[[rate2]]", this.Rate2.ToString("0.0"));
        html1 = html1.Replace("[[good1]]", this.Good1.ToString("#,0"));
        html1 = html1.Replace("[[good2]]", this.Good2.ToString("#,0"));
        html1 = html1.Replace("[[nor1]]", this.Nor1.ToString("#,0"));
        html1 = html1.Replace("[[nor2]]", this.Nor2.ToString("#,0"));
        html1 = html1.Replace("[[bad1]]", this.Bad1.ToString("#,0"));
        html1 = html1.Replace("[[bad2]]", this.Bad2.ToString("#,0"));
      }
      catch
      {
      }
      return html1;
    }

    public static string GetHtml2(int page) => Resources.eva2.Replace("[[page]]", string.Format("<a href=\"./page\">({0:#,0} ページまで)</a>", page));

    public static string GetHtml3(string msg) => Resources.eva3.Replace("[[msg]]", msg);
  }
}
