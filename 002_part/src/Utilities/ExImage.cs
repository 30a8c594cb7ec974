using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Utilities
{
	/// <summary>
	/// ファイルからイメージオブジェクトを作成するクラス
	/// </summary>
	public class ExImage
	{
        /// <summary>
        /// 指定したパスからimageオブジェクトを返す
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static Image FromFile(string file)
        {
            // ReadWrite sharing lets this open files another process is still writing. The file is
            // closed before returning, so it is not left locked.
            using (var f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                //ファイルを開く
                if (f.Length == 0)
                {
                    // An empty file gives null instead of an exception.
                    return null;
                }
                //ストリームから読み込む
                byte[] bytes = new byte[f.Length];
                f.Read(bytes, 0, bytes.Length);

                return FromBytes(bytes);
            }
        }
        /// <summary>
        /// 指定したバイト配列からimageオブジェクト
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static Image FromBytes(byte[] bytes)
        {
            // GDI+ reads the stream for the image's whole life, so it stays open with the image.
            return Image.FromStream(new MemoryStream(bytes));
        }
    }
}
