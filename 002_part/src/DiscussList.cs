/*
 * Keeps one item's message-board posts as a list, filled either from a saved Shift-JIS XML file or
 * from a downloaded HTML page, and writes them back out as XML with an XSL stylesheet beside it.
 * The constructor loads the saved file first. DoWork then swaps the old list for freshly parsed
 * posts, using the old list to decide IsNew and EvaFlag. WriteFile and SaveDiscuss persist the
 * result. PostWork runs on the form's thread to offer creating the stylesheet.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Utilities;

namespace ヤフオク_取引管理アプリ {
    /// <summary>
    /// A name/value pair whose ToString returns only Name, so a control that lists items by
    /// ToString shows the name.
    /// </summary>
    public class DiscussItem {
        public string Name ;
        public string Value ;

        public DiscussItem( string name, string value ) {
            Name = name ;
            Value = value ;
        }

        public override string ToString() { return Name ; }
    }

    public class DiscussList : DataList {
        /// <summary>
        /// Finds the page-count header and captures the post table that follows it. The non-greedy
        /// group stops at the first closing TABLE tag.
        /// </summary>
        private static Regex			regexA1
				= new Regex( @"<TD><SMALL><B>(?<page>[\d,]+)</B>ページ中<B>[\d,]+</B>ページ目を表示（投稿合計：<B>[\d,]+</B>件）</SMALL></TD>(?:.|\n)+?<TABLE CELLPADDING=""2"" CELLSPACING=""0"" BORDER=""0"" WIDTH=""100%"">(?<discuss>(?:.|\n)+?)</TABLE>", RegexOptions.None ) ;
		/// <summary>
		/// Matches one post row and captures its number, kind, visibility, poster, role, date and
		/// message HTML.
		/// </summary>
		private static Regex			regexA2
				= new Regex( "<td nowrap width=\"1\\%\"><b>(?<type1>(投稿|答え))\\s(?<number>\\d+)</b>" +
						"\\((?<type2>(公開|非公開))\\)</td>\n\\s*<td>\n\\s*" +
						"<small>投稿者:\n\\s*<a.*?>(?<by>.*?)</a>\n\\s*" +
						"（.*?）(\n)?\\s*（(?<bidder>(出品者|落札者))）\n\\s*</small>\n\\s*" +
						"</td>\n\\s*<td align=\"right\"><small>(?<date>.*?)</small></td>" +
						"\n\\s*</tr>\n\\s*<tr><td colspan=.*?>(?<message>(?:.|\n)*?)</td></tr>",
						RegexOptions.IgnoreCase ) ;

        /// <summary>
        /// Captures the body of each saved item element, so regexC parses one post at a time.
        /// </summary>
        private static Regex			regexB
				= new Regex( @"<item>((?:.|\n)+?)</item>", RegexOptions.None ) ;
        private static Regex			regexC
				= new Regex( "<from_to>\\((出|落)\\)(?<by>.*?)\\s→</from_to>\r\n" +
						"<date>(?<date>.*?)</date>\r\n<type>(?<type>.*?)</type>\r\n" +
						"<message>(?<msg>(?:.|\n)+?)</message>", RegexOptions.None ) ;
        /// <summary>
        /// Shares NaviList's pattern, so changing it there changes how EvaFlag is set here.
        /// </summary>
        private static Regex			regexD = NaviList.regexD;

        public DiscussData				Data ;
        /// <summary>
        /// Holds -1 until a count is known. DoWork does nothing while it is -1.
        /// </summary>
        public int						Msg = -1 ;

        public string User { get { return Item.User ; } }
        public string Partner { get { return Item.Partner ; } }
        public string Url { get { return Item.UrlDiscuss ; } }
        public string Dir { get { return Item.DirDiscuss ; } }
        public string FileName { get { return Item.FileDiscuss ; } }
        /// <summary>
        /// Bit 1 of Type holds the bidder flag and bit 4 the store flag. The setters touch only
        /// their own bit.
        /// </summary>
        public bool IsBidder {
            get { return ( Type & 1 ) != 0 ; }
            set { if ( value ) Type |= 1 ; else Type &= ~1 ; }
        }
        public bool IsStore {
            get { return ( Type & 4 ) != 0 ; }
            set { if ( value ) Type |= 4 ; else Type &= ~4 ; }
        }

        public DiscussList() {
            Name = "連絡掲示板" ;
        }

        /// <summary>
        /// ReadFile replaces Type with the value stored in the file, so the two flags must be set
        /// after it or they would be overwritten.
        /// </summary>
        public DiscussList( ItemData data ) {
            Item = data ;
            Msg = data.Msg ;
            ReadFile() ;
            IsBidder = ( data.Type == 2 ) ;
            IsStore = data.IsStore ;
        }

        /// <summary>
        /// A missing file leaves the list empty and Msg at the value the constructor copied. A
        /// header without a type attribute makes TryParse set Type to 0.
        /// </summary>
        public void ReadFile() {
            if ( !File.Exists( FileName ) ) {
                return ;
            }
            Encoding			enc = Encoding.GetEncoding( "Shift-JIS" ) ;
            string				txt = ExFile.ReadAllText( FileName, enc ) ;
            Match				match ;
            match = Regex.Match( txt, "<items msg=\"(?<msg>\\d+)\" type=\"(?<type>\\d+)\">" ) ;
            int.TryParse( match.Groups["type"].Value, out Type ) ;
            foreach ( Match match1 in regexB.Matches( txt ) ) {
                match = regexC.Match( match1.Groups[1].Value ) ;
                DiscussData				data ;
                data = new DiscussData( match.Groups["date"].Value, match.Groups["type"].Value,
                        match.Groups["msg"].Value, match.Groups["by"].Value ) ;
                // Keeps the entry that compares lowest so far. Because the test is >= 0, a later
                // equal entry replaces an earlier one.
                if ( Data == null || Data.CompareTo( data ) >= 0 ) {
                    Data = data ;
                }
                Add( data ) ;
            }
            Msg = Count ;
        }

        /// <summary>
        /// Passing check as true overwrites an existing stylesheet. Passing false writes it only
        /// when the file is missing.
        /// </summary>
        public void WriteXsl( string xsl, bool check ) {
            if ( check || !File.Exists( xsl ) ) {
                Encoding		enc = Encoding.GetEncoding( "Shift-JIS" ) ;
                ExFile.WriteAllText( xsl, Properties.Resources.discuss, enc ) ;
            }
        }

        public void WriteFile() {
            WriteFile( FileName ) ;
            // The stylesheet goes into Dir without overwriting, because the XML refers to it by
            // the relative name discuss.xsl.
            if ( Count> 0 ) {
                WriteXsl( Path.Combine( Dir, "discuss.xsl" ), false ) ;
            }
        }

        public void WriteFile( string file ) {
            // An empty list writes nothing, so no file is ever written without posts.
            if ( Count == 0 ) {
                return ;
            }
            string				dir = Path.GetDirectoryName( file ) ;
            if ( !Directory.Exists( dir ) ) {
                Directory.CreateDirectory( dir ) ;
            }
            string				txt = "<?xml version=\"1.0\" encoding=\"Shift_JIS\" ?>\r\n" ;
            txt += "<?xml-stylesheet type=\"text/xsl\" href=\"discuss.xsl\" ?>\r\n" ;
            txt += "<items msg=\"" + Msg.ToString() + "\" type=\"" + Type.ToString() + "\">\r\n" ;
            foreach ( DiscussData data in this ) {
                txt += data.GetText() ;
            }
            txt += "</items>\r\n" ;
            Encoding			enc = Encoding.GetEncoding( "Shift-JIS" ) ;
            ExFile.WriteAllText( file, txt, enc ) ;
        }

        /// <summary>
        /// Calls back through Invoke when on a worker thread, so the message box always opens on
        /// the form's UI thread. The extension test is case-sensitive, so ".XML" gets no prompt.
        /// </summary>
        public void PostWork( Form form, string file ) {
            if ( form.InvokeRequired ) {
                form.Invoke( new postWorkDelegate( PostWork ), new object[] { form, file } ) ;
            } else {
                string			xsl = Path.Combine( Path.GetDirectoryName( file ), "discuss.xsl" ) ;
                if ( !File.Exists( xsl ) && string.Equals( Path.GetExtension( file ), ".xml" ) ) {
                    string		msg = "『連絡掲示板』をブラウザで開くために、\n「XSLファイル」を"
										+ "作成しますか？" ;
                    string		cap = "[連絡掲示板の保存]" ;
                    // PadRight widens the text with ideographic spaces to at least 20 characters.
                    if ( MessageBox.Show( form, msg.PadRight( 20, '\u3000' ), cap,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes ) {
                        WriteXsl( xsl, true ) ;
                    }
                }
            }
        }

        public void DoWork( BackgroundWorker worker, ExWebClient client ) {
			if ( IsExpired ) {
				return ;
			}
            if ( Msg == -1 ) {
                return ;
            }
            // An empty download returns early and leaves both the list and Msg as they were.
            string				html = client.DownloadText( Url ) ;
            if ( string.IsNullOrEmpty( html ) ) {
                return ;
            }
            if ( !Regex.Match( html, "<p><strong>指定されたドキュメントは存在しません。</strong></p>").Success ) {
                // The clone keeps the previous posts so the new parse can be compared against
                // them. If the page reports a missing document, the old list stays and Msg becomes
                // its count.
                ArrayList		work = (ArrayList)Clone() ;
                Clear() ;
                GetDiscussData( html, work ) ;
				Item.Tag = html ;
                IsNew = Count != work.Count ;
            }
            Msg = Count ;
        }

        public int GetDiscussData( string html, ArrayList work ) {
			Match			match1 = regexA1.Match( html ) ;
			int				page = 0 ;
			// Strips thousands separators, so "1,234" gives 1234. With no header match, page stays
			// 0.
			int.TryParse( match1.Groups["page"].Value.Replace( ",", "" ), out page ) ;
			foreach ( Match match in regexA2.Matches( match1.Groups["discuss"].Value ) ) {
				string		number = match.Groups["number"].Value ;
				string		by = match.Groups["by"].Value ;
				string		bidder = match.Groups["bidder"].Value ;
				string		type1 = match.Groups["type1"].Value ;
				string		type2 = match.Groups["type2"].Value ;
				string		date = match.Groups["date"].Value ;
				string		msg = match.Groups["message"].Value ;
                DiscussData		data = new DiscussData( number, by, bidder, type1, type2, date, msg ) ;
                data.IsPerson = string.Equals( User, data.PostedBy, IgnoreCase ) ;
                data.IsPartner = string.Equals( Partner, data.PostedBy, IgnoreCase ) ;
                // The OR makes the flag sticky: once set, it stays true. It is set by a partner
                // post that matches regexD and that work.Contains does not find in the previous
                // list.
                EvaFlag = EvaFlag || ( data.IsPartner && regexD.Match( data.Message ).Success
                        && !work.Contains( data ) ) ;
                if ( Data == null || Data.CompareTo( data ) >= 0 ) {
                    Data = data ;
                }
                Add( data ) ;
            }
			return page ;
        }


        public void SaveDiscuss( BackgroundWorker worker, ExWebClient client, string file ) {
            DoWork( worker, client ) ;
            // Skips writing when cancellation was requested during the download.
            if ( !worker.CancellationPending ) {
                WriteFile( file ) ;
            }
        }

        public override string ToString() {
            // With Msg at 3 this shows "3 件". A negative Msg shows an empty string.
            return ( Msg >= 0 ) ? string.Format( "{0} 件", Msg ) : string.Empty ;
        }
    }
}
