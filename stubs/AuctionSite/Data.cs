// A stand-in for the auction site for runs and tests on this machine: the data it renders its pages from.
// data/auctions/{id}/auction.xml (one auction, its image files beside it), data/users/{id}.xml (store
// profile and policy), data/zip/{name}.csv (postal-code lists served as {name}.zip).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Stubs
{
	[XmlRoot("auction")]
	public class Auction
	{
		[XmlIgnore] public string Id;
		public string Title = "", Seller = "", Buyer = "", Category = "", Condition = "中古", Returns = "返品不可";
		/// <summary>"yyyy-MM-dd HH:mm", or days from today: "-3 22:00" is three days ago at 22:00.</summary>
		public string Start = "", End = "";
		public int Price, BuyNow, StartPrice, Quantity = 1, Postage;
		public bool Store, OldLayout, OldForm;
		public string Oid = "", Payment = "Yahoo!かんたん決済", ShipCharge = "落札者", ShipFrom = "東京都", ShipDays = "1～2日で発送";
		public string ShipMethod = "", Size = "", Weight = "", Description = "", FirstMessage = "";
		public string ShipName = "", ShipZip = "", ShipAddress = "", ShipTel = "";
		public string ResubmitError = "", RelistedFrom = "", RelistedAs = "";
		[XmlElement("Image")] public List<string> Images = new List<string>();
		[XmlElement("Bid")] public List<Entry> Bids = new List<Entry>();
		[XmlElement("Question")] public List<Entry> Questions = new List<Entry>();
		[XmlElement("Post")] public List<Entry> Board = new List<Entry>();
		[XmlElement("Message")] public List<Entry> Messages = new List<Entry>();
		[XmlElement("Event")] public List<Entry> Events = new List<Entry>();
		[XmlElement("Feedback")] public List<Entry> Feedbacks = new List<Entry>();
		[XmlElement("Detail")] public List<Field> Details = new List<Field>();
		[XmlElement("Field")] public List<Field> Listing = new List<Field>();
		[XmlElement("Preview")] public List<Field> Preview = new List<Field>();

		public Entry Event(string kind) { return Events.FirstOrDefault(e => e.Kind == kind); }
	}

	/// <summary>A bid, question, board post, trade message, trade event or feedback (which attributes apply depends on the list).</summary>
	public class Entry
	{
		[XmlAttribute, DefaultValue("")] public string From = "", To = "", Date = "", Kind = "", Url = "";
		[XmlAttribute, DefaultValue(0)] public int Price;
		[XmlAttribute, DefaultValue(false)] public bool Secret;
		[DefaultValue("")] public string Text = "", Answer = "";
	}

	public class Field
	{
		[XmlAttribute] public string Name = "";
		[XmlAttribute, DefaultValue("")] public string Group = "";
		[XmlText] public string Value = "";
	}

	[XmlRoot("user")]
	public class User
	{
		[XmlElement("Company")] public List<Field> Company = new List<Field>();
		public string Policy = "";
	}

	public class SiteData
	{
		static readonly XmlSerializer auctionXml = new XmlSerializer(typeof(Auction)), userXml = new XmlSerializer(typeof(User));
		public readonly string Dir;

		public SiteData(string dir) { Dir = Path.GetFullPath(dir); }

		public static bool SafeName(string s) { return !string.IsNullOrEmpty(s) && Regex.IsMatch(s, @"^[\w\-.]+$") && !s.Contains(".."); }

		public string AuctionDir(string id) { return Path.Combine(Dir, "auctions", id); }

		public Auction Load(string id)
		{
			var file = SafeName(id) ? Path.Combine(AuctionDir(id), "auction.xml") : null;
			if (file == null || !File.Exists(file)) return null;
			using (var s = File.OpenRead(file))
			{
				var a = (Auction)auctionXml.Deserialize(s);
				a.Id = id;
				return a;
			}
		}

		public void Save(Auction a)
		{
			Directory.CreateDirectory(AuctionDir(a.Id));
			using (var s = File.Create(Path.Combine(AuctionDir(a.Id), "auction.xml")))
				auctionXml.Serialize(s, a);
		}

		public IEnumerable<Auction> All()
		{
			var dir = Path.Combine(Dir, "auctions");
			if (!Directory.Exists(dir)) return new Auction[0];
			return Directory.GetDirectories(dir).Select(d => Load(Path.GetFileName(d))).Where(a => a != null).ToList();
		}

		public User LoadUser(string id)
		{
			var file = SafeName(id) ? Path.Combine(Dir, "users", id + ".xml") : null;
			if (file == null || !File.Exists(file)) return null;
			using (var s = File.OpenRead(file))
				return (User)userXml.Deserialize(s);
		}

		public static DateTime When(string s)
		{
			if (string.IsNullOrEmpty(s)) return DateTime.MinValue;
			var m = Regex.Match(s.Trim(), @"^([-+]\d+)(?:\s+(\d+):(\d+))?$");
			if (m.Success)
				return DateTime.Today.AddDays(int.Parse(m.Groups[1].Value)).AddHours(m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0).AddMinutes(m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0);
			return DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string Stamp(DateTime d) { return d.ToString("yyyy-MM-dd HH:mm"); }
	}
}
