/*
 * Parses an HTML page into a DataClass record. The constructors cut the page into body, info,
 * policy and first sections, each delimited by <!--<&name>--> and <!--<name&>--> markers, and the
 * properties run regexes over those saved strings on every read. The decided flag lives in a bit
 * of Type and is set from whether a MEISAI-to-COMMENT block is present without a "display period
 * ended" cell. GetMessageInfo appends seller rows taken from Info to Message. DoWork takes or
 * downloads a page, replaces Body, and re-derives the decided flag and Date.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Web;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
    public class StoreData : DataClass
    {
        public string Body = string.Empty;
        public string Info = string.Empty;
        public string Policy = string.Empty;
        public string First = string.Empty;

        /// <summary>
        /// Returns the whole ADDRESS＆PAY block, markers included, up to the first closing marker,
        /// or an empty string when Body has no such block.
        /// </summary>
        public string Decision
        {
            get
            {
                return Regex.Match(Body, @"<!--\nADDRESS＆PAY\n-->(?:.|\n)+?<!--\n/ADDRESS＆PAY\n-->").Value;
            }
        }

        /// <summary>
        /// Reads Body on each call, so the result follows whatever Body was last set to, including
        /// the replacement made by DoWork.
        /// </summary>
        public bool IsConfirmed
        {
            get
            {
                return Regex.Match(Body, @"<dt.*?>取引番号</dt>").Success;
            }
        }

        /// <summary>
        /// The decided flag is bit 3 (value 8) of Type. The setter changes only that bit and keeps the
        /// other bits of Type as they were.
        /// </summary>
        public bool IsDecided
        {
            get { return (Type & 8) != 0; }
            set
            {
                if (value) Type |= 8;
                else Type &= ~8;
            }
        }

        /// <summary>
        /// False for an empty Info, and also when Info is only its two markers separated by one
        /// line break, which is the form an empty section takes after extraction.
        /// </summary>
        public bool HasInfo
        {
            get
            {
                return (!string.IsNullOrEmpty(Info)) && !Regex.Match(Info, @"<!--<&info>-->\r?\n<!--<info&>-->").Success;
            }
        }

        public bool HasPolicy
        {
            get
            {
                return (!string.IsNullOrEmpty(Policy)) && !Regex.Match(Policy, @"<!--<&policy>-->\r?\n<!--<policy&>-->").Success;
            }
        }

        /// <summary>
        /// Each section is the first lazy span from its opening marker to the next closing marker,
        /// with both markers kept. A missing section leaves its field as an empty string, because a
        /// failed group's Value is empty.
        /// </summary>
        public StoreData(string html)
        {
            Match bodyGroup = Regex.Match(html, @"(?<body><!--<&body>-->(?:.|\n)+?<!--<body&>-->)");
            Body = bodyGroup.Groups["body"].Value;

            Match infoGroup = Regex.Match(html, @"(?<info><!--<&info>-->(?:.|\n)+?<!--<info&>-->)");
            Info = infoGroup.Groups["info"].Value;
            
            Match policyGroup = Regex.Match(html, @"(?<policy><!--<&policy>-->(?:.|\n)+?<!--<policy&>-->)");
            Policy = policyGroup.Groups["policy"].Value;
            
            Match firstGroup = Regex.Match(html, @"(?<first><!--<&first>-->(?:.|\n)+?<!--<first&>-->)");
            First = firstGroup.Groups["first"].Value;

            // Both flags are set to true no matter what the page contains.
            IsBidder = IsPartner = true;
            Match bodyMatch = Regex.Match(Body, @"<!--\nMEISAI\n-->[(\r)?\n]*(?<body>(?:.|\n)+?)[(\r)?\n]*<!--\n/COMMENT\n-->");
            Match noAction = Regex.Match(Body, @"<TD\s.+?>表示期間が終了しました。[(\r)?\n]*</TD>[(\r)?\n]*</TR>");
            // For example, a page with the MEISAI…COMMENT span and no ended cell gives true. If
            // the ended cell is present, or the span is absent, the result is false.
            IsDecided = (bodyMatch.Success) && (!noAction.Success);
            Match priceMatch = Regex.Match(Body, @"<TD><B>[(\r)?\n]*このオークションのお届け先、お支払い方法は(?<date>.*?)に確定しています。[(\r)?\n]*(</B>|<BR>)");
        }

        /// <summary>
        /// Keeps the sections exactly as passed in and fills Message from Info. Any non-empty body
        /// counts as decided, while a null or empty body counts as not decided.
        /// </summary>
        public StoreData(string body, string info, string policy, string first)
        {
            Body = body;
            Info = info;
            Policy = policy;
            First = first;

            GetMessageInfo();

            IsBidder = IsPartner = true;
            IsDecided = !string.IsNullOrEmpty(body);
        }

        /// <summary>
        /// Appends text to Message and never clears it, so a second call repeats the rows. Inside
        /// the 会社概要 block of Info, each TR row is scanned for SMALL cells. The first non-empty cell
        /// becomes a label followed by " :", and later cells follow, each after a space. Cells "A",
        /// "B", "C" give "A : B C\r\n". Rows with no non-empty cell add nothing.
        /// </summary>
        public void GetMessageInfo()
        {
            //出品者情報
            Match sellerInfoGroup = Regex.Match(Info, @"<!--会社概要 -->(?<info>(?:.|\n)+?)<!--/会社概要 -->");
            MatchCollection sellerInfoTR = Regex.Matches(sellerInfoGroup.Groups["info"].Value, @"<TR.*?>(?<tr>(?:.|\n)+?)</TR>");
            foreach (Match row in sellerInfoTR)
            {
                MatchCollection sellerInfoTD = Regex.Matches(row.Groups["tr"].Value, @"<SMALL>[(\r)?\n]*(<A.*?>)?(<B>)?(?<td>.*?)</(B|SMALL)>");
                bool start = true;
                foreach (Match cell in sellerInfoTD)
                {
                    string value = cell.Groups["td"].Value;
                    if (!string.IsNullOrEmpty(value))
                    {
                        if (start)
                        {
                            Message += value + " :";
                            start = false;
                        }
                        else
                        {
                            Message += " " + value;
                        }
                    }
                }
                if (!start)
                {
                    Message += "\r\n";
                }
            }
        }

        /// <summary>
        /// Expiry is checked first, so an expired record is black even when it is confirmed.
        /// </summary>
        public override Color GetColor()
        {
            if (IsExpired) return Color.Black;
            if (!IsConfirmed) return Color.PaleVioletRed;
            return Color.SlateBlue;
        }

        public override string GetToolTip(int num)
        {
            return string.Empty;
        }

        /// <summary>
        /// A confirmed record always shows (確定済). Only an unconfirmed record is split into open
        /// (未確定) and ended (終了) according to IsExpired.
        /// </summary>
        public override string ToString()
        {
            if (!IsConfirmed)
            {
                if (!IsExpired)
                {
                    return "(未確定)";
                }
                else
                {
                    return "(終了)";
                }
            }
            else
            {
                return "(確定済)";
            }
        }

        /// <summary>
        /// A null or empty download returns early and leaves every field unchanged.
        /// </summary>
        public void DoWork(ExWebClient client, ItemData data)
        {
            string html = client.DownloadText(data.UrlForm);
            if (string.IsNullOrEmpty(html)) return;
            DoWork(client, html);
        }

        public void DoWork(ExWebClient client, string html)
        {
            // Here the markers must sit on bare \n lines, and only the content between them is
            // captured. As a result, Body no longer holds the markers, and a failed match empties
            // Body.
            Match bodyMatch = Regex.Match(html, @"<!--\nMEISAI\n-->(?<body>(?:.|\n)+?)<!--\n/COMMENT\n-->");
            Body = bodyMatch.Groups["body"].Value;

            // Unlike the constructor's pattern, this one allows only a single \n between the tags,
            // with no carriage return.
            Match noAction = Regex.Match(html, @"<TD\s.+?>表示期間が終了しました。\n</TD>\n</TR>");
            IsDecided = (bodyMatch.Success) && (!noAction.Success);
            Match priceMatch = Regex.Match(html, @"<TD><B>[(\r)?\n]*このオークションのお届け先、お支払い方法は(?<date>.*?)に確定しています。[(\r)?\n]*(</B>|<BR>)");
            // When the date group is empty or cannot be parsed, TryParse leaves Date at
            // DateTime.MinValue.
            DateTime.TryParse(priceMatch.Groups["date"].Value, out Date);

            Match meisaiMatch = Regex.Match(html, @"<!--\nMEISAI\n-->(?:.|\n)+?<TD COLSPAN=""3""><B>(?<title>.*?)</B></TD>(?:.|\n)+?<TD WIDTH=""59%"">(?<id>.*?)</TD>(?:.|\n)+?<TD WIDTH=""39%"" ALIGN=""RIGHT"">(?<price1>.*?)</TD>(?:.|\n)+?<TD WIDTH=""59%"">(?<start>.*?)</TD>(?:.|\n)+?<TD WIDTH=""39%"" ALIGN=""RIGHT"">(?<num>.*?)</TD>(?:.|\n)+?<TD WIDTH=""59%"">(?<end>.*?)</TD>(?:.|\n)+?<TD WIDTH=""39%"" ALIGN=""RIGHT"">(?<price2>.*?)</TD>(?:.|\n)+?<TD ALIGN=""RIGHT"" NOWRAP>(?<price3>.*?)<B><BR>(?:.|\n)+?<TD ALIGN=""RIGHT"" NOWRAP>(?<price4>.*?)</TD>(?:.|\n)+?<TD ALIGN=""RIGHT"" NOWRAP>(?<price5>.*?)</TD>(?:.|\n)+?<!--\n/MEISAI\n-->");
            Match itemNoMatch = Regex.Match(html, @"<!--\nNUMBER\n-->(?:.|\n)+?<TD WIDTH=""99%"" BGCOLOR=""#ffffff""><FONT SIZE=""\+1""><B>(?<no>.*?)</B></FONT></TD>(?:.|\n)+?<!--\n/NUMBER\n-->");
            Match payMatch = Regex.Match(html, @"<!--\nADDRESS＆PAY\n-->(?:.|\n)+?<TD WIDTH=""99%"">(?<address1>(?:.|\n)+?)</TD>(?:.|\n)+?<TD WIDTH=""99%"">(?<address2>(?:.|\n)+?)</TD>(?:.|\n)+?<TD BGCOLOR=""#ffffff""><B>(?<carry>.*?)</B><BR>(?:.|\n)+?<TD BGCOLOR=""#eeeeee"" WIDTH=""99%""><SMALL>(?<price6>.*?)</SMALL></TD>(?:.|\n)+?<B>お支払い方法</B></TD>\n\n\n\n(?<pay>(?:.|\n)+?)\n\n\n\n</TR>(?:.|\n)+?<!--\n/ADDRESS＆PAY\n-->");
            MatchCollection payInfo = Regex.Matches(payMatch.Groups["pay"].Value, @"""#dcdcdc""><SMALL>(?<name>.*?)<.*?>(?:.|\n)+?""#eeeeee""><SMALL>(?<value>.*?)(&nbsp;|<.*?>)");
            Match payMethod = Regex.Match(payMatch.Groups["pay"].Value, @"<TD BGCOLOR=""#ffffff""><B>(?<method>.*?)</B><BR>");
            Match commentMatch = Regex.Match(html, @"<!--\nCOMMENT\n-->(?:.|\n)+?<TR BGCOLOR=""#eeeeff"">\n<TD>(?<comment>(?:.|\n)+?)</TD>\n</TR>(?:.|\n)+?<!--\n/COMMENT\n-->");
        }
    }
}
