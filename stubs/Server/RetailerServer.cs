// Stand-in for the retailer's server: deals and vouchers, inbox, campaign figures, enquiries and the member site, over data.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace RenroFen.Server;

public static class RetailerServer
{
    const string Salt = "API_SALT_PLACEHOLDER", MemberCookie = "elredex_member";
    const StringComparison Ic = StringComparison.OrdinalIgnoreCase;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    sealed record Download(int Id, string Member, JsonObject Deal, DateTime At) { public bool Redeemed; }

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();

        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), null,
            new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
        var rules = data["rules"].AsObject();
        var members = data["members"].AsArray().Select(n => n.AsObject()).ToList();
        var defaults = data["deal_defaults"].AsObject();
        var deals = data["deals"].AsArray().Select(n => Expand(n.AsObject(), defaults)).ToList();
        var messages = data["messages"].AsArray().Select(n => n.AsObject()).ToList();
        var downloads = new List<Download>();
        var enquiries = new List<string[]>();
        var gate = new object();

        JsonObject Member(string id) => members.FirstOrDefault(m => m["id"].ToString() == id);
        JsonObject Card(string card) => members.FirstOrDefault(m => (string)m["card_no"] == card);

        // Deals
        app.MapGet("/mapi/StarDeal/listAll", () => Ok(List(deals)));
        app.MapGet("/mapi/StarDeal/filterList", (HttpRequest r) =>
        {
            string q = Q(r, "q").Trim(), type = Q(r, "q_type").Trim();
            var where = Q(r, "q_remarks").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            return Ok(List(deals.Where(d =>
                (q == "" || new[] { "name", "promotion_short_description", "promotion_description", "category" }.Any(k => ((string)d[k]).Contains(q, Ic)))
                && (type == "" || ((string)d["category"]).Equals(type, Ic))
                && (where.Length == 0 || where.Any(w => w.Equals("online", Ic) ? (bool)d["online"] : Outlets(d).Any(l => ((string)l["state"]).Equals(w, Ic)))))));
        });
        app.MapGet("/mapi/StarDeal/nearMeList", (HttpRequest r) =>
        {
            if (!double.TryParse(Q(r, "Latitude"), NumberStyles.Float, Inv, out var lat) || !double.TryParse(Q(r, "Longitude"), NumberStyles.Float, Inv, out var lon)
                || Math.Abs(lat) > 90 || Math.Abs(lon) > 180)
                return No("Your location is needed to find deals near you");
            var near = deals.Select(d =>
            {
                var c = d.DeepClone().AsObject();
                var outlets = Outlets(c).Select(l => { var o = l.DeepClone().AsObject(); o["distance"] = Math.Round(Km(lat, lon, (double)o["latitude"], (double)o["longitude"]), 3); return o; })
                    .OrderBy(o => (double)o["distance"]).ToArray();
                c["locations"] = new JsonArray(outlets);
                return (deal: c, km: outlets.Length == 0 ? double.MaxValue : (double)outlets[0]["distance"]);
            }).Where(x => x.km <= 20).OrderBy(x => x.km).Select(x => (JsonNode)x.deal);
            return Ok(new JsonArray(near.ToArray()));
        });

        // Vouchers
        app.MapGet("/mapi/StarDeal/downloadVoucher", (HttpRequest r) =>
        {
            string m = Q(r, "member_id"), d = Q(r, "star_deal_id");
            if (Q(r, "signature") != Sign($"member_id={m}&star_deal_id={d}")) return No("Invalid signature");
            if (Member(m) == null) return No("Member not found");
            var deal = deals.FirstOrDefault(x => x["id"].ToString() == d);
            if (deal == null) return No("Deal not found");
            lock (gate)
            {
                if (downloads.Any(x => x.Member == m && x.Deal == deal)) return No("You have already downloaded this deal");
                var v = new Download(1001 + downloads.Count, m, deal, DateTime.Now);
                downloads.Add(v);
                return Ok(VoucherJson(v), "Deal saved to My Deals");
            }
        });
        app.MapGet("/mapi/StarDeal/myDealList", (HttpRequest r) =>
        {
            string m = Q(r, "member_id");
            if (Q(r, "signature") != Sign($"member_id={m}")) return No("Invalid signature");
            if (Member(m) == null) return No("Member not found");
            lock (gate) return Ok(new JsonArray(downloads.Where(x => x.Member == m && !x.Redeemed).OrderByDescending(x => x.Id).Select(x => (JsonNode)VoucherJson(x)).ToArray()));
        });
        app.MapGet("/mapi/StarDeal/redeemVoucher", (HttpRequest r) =>
        {
            string m = Q(r, "member_id"), id = Q(r, "voucher_id");
            if (Q(r, "signature") != Sign($"download_id={id}&member_id={m}")) return No("Invalid signature");
            if (Member(m) == null) return No("Member not found");
            lock (gate)
            {
                var v = downloads.FirstOrDefault(x => x.Id.ToString(Inv) == id && x.Member == m);
                if (v == null) return No("Voucher not found");
                if (v.Redeemed) return No("This voucher has already been redeemed");
                v.Redeemed = true;
                return Ok(VoucherJson(v), "Voucher redeemed");
            }
        });

        // Notifications
        app.MapGet("/mapi/Notification/listAll", (HttpRequest r) =>
        {
            string m = Q(r, "MemberId"), filter = Q(r, "Filter");
            if (Q(r, "AccessToken") != Sign($"member_id={m}")) return No("Invalid access token");
            if (Member(m) == null) return No("Member not found");
            Func<JsonObject, bool> pick = filter.Equals("Inbox", Ic) ? x => Kind(x) == "inbox"
                : filter.Equals("Popup Visual", Ic) ? x => Kind(x) == "popup" && !(bool)x["is_read"] : null;
            if (pick == null) return No("Unknown filter");
            lock (gate) return Ok(new JsonArray(messages.Where(x => x["member"].ToString() == m && pick(x))
                .OrderByDescending(x => (string)x["created_at"]).Select(x => (JsonNode)MessageJson(x)).ToArray()));
        });
        app.MapGet("/mapi/Notification/read", (HttpRequest r) => OnMessage(r, x => { x["is_read"] = true; return Ok(MessageJson(x), "Message read"); }));
        app.MapGet("/mapi/Notification/delete", (HttpRequest r) => OnMessage(r, x =>
        {
            if (!(bool)MessageJson(x)["allow_delete"]) return No("This message cannot be deleted");
            messages.Remove(x);
            return Ok(null, "Message deleted");
        }));
        IResult OnMessage(HttpRequest r, Func<JsonObject, IResult> act)
        {
            string id = Q(r, "message_id");
            if (Q(r, "signature") != Sign($"message_id={id}")) return No("Invalid signature");
            lock (gate)
            {
                var x = messages.FirstOrDefault(x => x["id"].ToString() == id);
                return x == null ? No("Message not found") : act(x);
            }
        }

        // Contact form
        app.MapPost("/a/MobileAppApi/sendEnquiry", async (HttpRequest r) =>
        {
            var form = r.HasFormContentType ? await r.ReadFormAsync() : null;
            var fields = new[] { ("name", "name"), ("email", "email"), ("contactNo", "contact number"), ("subject", "subject"), ("message", "message") };
            var values = fields.Select(f => form?[f.Item1].ToString().Trim() ?? "").ToArray();
            for (int i = 0; i < fields.Length; i++)
                if (values[i] == "") return No($"Please enter your {fields[i].Item2}");
            var at = values[1].IndexOf('@');
            if (at < 1 || values[1].IndexOf('.', at) < at + 2) return No("Please enter a valid email");
            lock (gate) enquiries.Add(values);
            return Ok(null, "Thank you, we will get back to you soon");
        });

        // Campaigns
        app.MapGet("/a/MobileAppApi/getYearEndCampaignSlider", () => Ok(data["year_end"]["sliders"].DeepClone()));
        app.MapGet("/YearEndCampaign", () => Look(data["year_end"]));
        app.MapGet("/campaign/sliders", () => Ok(data["contest"]["sliders"].DeepClone()));
        app.MapGet("/campaign", () => Look(data["contest"]));
        app.MapGet("/a/MobileAppApi/getJournalSpending", (HttpRequest r) => Spending(r, 1, m =>
        {
            decimal spend = (decimal)m["spend"], per = (decimal)rules["rm_per_journal"], earned = Math.Floor(spend / per);
            return new JsonObject
            {
                ["redeemable_journal"] = Math.Max(0, earned - (decimal)m["journals_redeemed"]), ["cumulative_spend"] = Money(spend),
                ["redeemed"] = (int)m["journals_redeemed"], ["balance"] = Money(spend - earned * per), ["last_updated"] = (string)rules["as_at"]
            };
        }));
        app.MapGet("/a/MobileAppApi/getCampaignSpending", (HttpRequest r) => Spending(r, "OK", m =>
        {
            decimal spend = (decimal)m["campaign_spend"], earned = Math.Floor(spend / (decimal)rules["rm_per_umbrella"]);
            return new JsonObject
            {
                ["eligible_qty"] = Math.Max(0, earned - (decimal)m["umbrellas_redeemed"]), ["cumulative_spend"] = Money(spend),
                ["redeemed_qty"] = (int)m["umbrellas_redeemed"], ["last_updated"] = (string)rules["as_at"]
            };
        }));
        IResult Spending(HttpRequest r, object okStatus, Func<JsonObject, JsonObject> figures)
        {
            string card = Q(r, "member_id");
            if (Q(r, "key") != Hash(card + Today())) return No("Invalid key");
            var m = Card(card);
            return m == null ? No("Member not found") : Results.Json(new { status = okStatus, data = figures(m), msg = "" });
        }

        // Site pages
        app.MapGet("/{**path}", (HttpContext c, string path) =>
        {
            var seg = ("/" + path).TrimEnd('/').Split('/').Last();
            if (seg.Equals("member-login", Ic) && c.Request.Query.ContainsKey("email"))
            {
                var email = Q(c.Request, "email").Trim();
                var m = members.FirstOrDefault(x => ((string)x["email"]).Equals(email, Ic));
                if (m == null) return Page(seg, $"<p class=\"error\">No member is registered with the email {Enc(email)}.</p>");
                c.Response.Headers.Append("Set-Cookie", $"{MemberCookie}={m["id"]}; Path=/");
                return Results.Redirect("/app/member-dashboard");
            }
            var me = seg.StartsWith("member-", Ic) && !new[] { "login", "register", "forgot" }.Any(w => seg.Contains(w, Ic)) ? Member(c.Request.Cookies[MemberCookie] ?? "") : null;
            if (me == null) return Page(seg, "");
            var json = new JsonObject(new[] { "id", "card_no", "email", "name", "mobile", "tier" }.Select(k => KeyValuePair.Create(k, me[k].DeepClone()))).ToJsonString();
            return Page(seg, $"<p>Welcome, {Enc((string)me["name"])} ({Enc((string)me["tier"])} member)</p><script>var member = {json};</script>");
        });

        return app;
    }

    static JsonObject Expand(JsonObject d, JsonObject defaults)
    {
        foreach (var k in new[] { "start_date", "end_date", "terms" }) d[k] ??= defaults[k].DeepClone();
        d["redeem_start_date"] ??= d["start_date"].DeepClone();
        d["redeem_end_date"] ??= d["end_date"].DeepClone();
        d["online"] ??= false;
        d["contact_no"] ??= "";
        d["website"] ??= "";
        d["locations"] ??= new JsonArray();
        d["thumbnail"] ??= $"https://www.deals.example/images/stardeal/{d["id"]}-thumb.jpg";
        d["image"] ??= $"https://www.deals.example/images/stardeal/{d["id"]}.jpg";
        var outlets = Outlets(d).ToList();
        foreach (var l in outlets)
        {
            l["star_deal_id"] = d["id"].DeepClone();
            foreach (var (k, v) in new[] { ("address2", ""), ("address3", ""), ("country", "Malaysia") }) l[k] ??= v;
            l["contact_no"] ??= (string)d["contact_no"];
            l["business_hour"] ??= defaults["business_hour"].DeepClone();
        }
        d["location_option"] ??= outlets.Count == 0 ? "online" : "outlet";
        d["location_description"] ??= outlets.Count == 0 ? "Online only"
            : $"{outlets.Count} outlet(s) in " + string.Join(", ", outlets.Select(l => (string)l["state"]).Distinct());
        return d;
    }

    static IEnumerable<JsonObject> Outlets(JsonObject d) => d["locations"].AsArray().Select(l => l.AsObject());
    static JsonArray List(IEnumerable<JsonObject> deals) => new(deals.Select(d => d.DeepClone()).ToArray());
    static string Kind(JsonObject m) => (string)m["type"] ?? "inbox";

    static JsonObject MessageJson(JsonObject m)
    {
        var o = m.DeepClone().AsObject();
        o.Remove("member");
        o.Remove("type");
        o["allow_delete"] ??= true;
        return o;
    }

    static JsonObject VoucherJson(Download v)
    {
        var o = v.Deal.DeepClone().AsObject();
        o["download_id"] = v.Id;
        o["download_date"] = v.At.ToString("yyyy-MM-dd HH:mm:ss", Inv);
        o["voucher_no"] = $"SD{(int)v.Deal["id"]:D3}{v.Member}{v.Id}";
        return o;
    }

    static double Km(double lat1, double lon1, double lat2, double lon2)
    {
        static double R(double x) => x * Math.PI / 180;
        var h = Math.Pow(Math.Sin(R(lat2 - lat1) / 2), 2) + Math.Cos(R(lat1)) * Math.Cos(R(lat2)) * Math.Pow(Math.Sin(R(lon2 - lon1) / 2), 2);
        return 2 * 6371.0 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
    }

    static string Today() => DateTime.Now.ToString("yyyy-MM-dd", Inv);
    static string Hash(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.ASCII.GetBytes(text + Salt)));
    static string Sign(string text) => Hash(text + Today());
    static string Q(HttpRequest r, string key) => r.Query[key].ToString();
    static string Money(decimal rm) => rm.ToString("0.00", Inv);
    static string Enc(string s) => WebUtility.HtmlEncode(s);
    static IResult Ok(JsonNode data, string msg = "") => Results.Json(new { status = 1, data, msg });
    static IResult No(string msg) => Results.Json(new { status = 0, data = (JsonNode)null, msg });
    static IResult Look(JsonNode c) => Results.Json(new { status = 1, backgroundImage = (string)c["backgroundImage"], textColor = (string)c["textColor"], msg = "" });

    static IResult Page(string seg, string body)
    {
        var title = seg == "" || seg.Equals("app", Ic) ? "Home"
            : CultureInfo.InvariantCulture.TextInfo.ToTitleCase(WebUtility.UrlDecode(seg).Replace('-', ' ').Replace('_', ' '));
        title = Enc(title);
        return Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{title} - Elredex</title></head><body><h1>{title}</h1>{body}</body></html>",
            "text/html; charset=utf-8");
    }
}
