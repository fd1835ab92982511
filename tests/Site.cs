using System.Net;
using System.Text.RegularExpressions;

namespace Project_Monitor.Tests;

/// <summary>A visitor of the running site (SITE_URL, default http://127.0.0.1:18080/): keeps cookies,
/// reads a page's form and posts it back as the browser would.</summary>
public sealed class Site : IDisposable
{
    public static readonly string BaseUrl = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:18080/";
    readonly HttpClient http;
    public string Url = "";
    public string Html = "";
    public Dictionary<string, string> Form = new();

    public Site()
    {
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { BaseAddress = new Uri(BaseUrl) };
    }

    /// <summary>Signs in through the sign-in stand-in with the given session keys and opens the page.</summary>
    public static async Task<Site> SignIn(string page, int userId = 1, int eid = 1, Dictionary<string, string>? keys = null)
    {
        var site = new Site();
        await site.Get("index.aspx");
        site.Form["User_id"] = userId.ToString();
        site.Form["EID"] = eid.ToString();
        site.Form["txtPage"] = page;
        foreach (var kv in keys ?? new()) site.Form[kv.Key] = kv.Value;
        await site.Post("btnSignIn");
        return site;
    }

    public async Task<string> Get(string path)
    {
        var r = await http.GetAsync(path);
        return await Read(r);
    }

    /// <summary>Posts the current form back; a button's name, or an __EVENTTARGET for links and AutoPostBack controls;
    /// <paramref name="more"/> adds repeated fields (further options chosen in a multiple-selection list).</summary>
    public async Task<string> Post(string? button = null, string? eventTarget = null, string eventArgument = "", params (string Name, string Value)[] more)
    {
        var fields = new Dictionary<string, string>(Form);
        if (button != null) fields[button] = "x";
        if (eventTarget != null) { fields["__EVENTTARGET"] = eventTarget; fields["__EVENTARGUMENT"] = eventArgument; }
        var r = await http.PostAsync(Url, new FormUrlEncodedContent(fields.Concat(more.Select(m => KeyValuePair.Create(NameOf(m.Name), m.Value)))));
        return await Read(r);
    }

    /// <summary>Posts the form back as multipart/form-data with a button and a file (none if content is null) in a file input.</summary>
    public async Task<string> PostFile(string button, string fileInput, string fileName, byte[]? content)
    {
        var body = new MultipartFormDataContent();
        foreach (var kv in Form) body.Add(new StringContent(kv.Value), kv.Key);
        body.Add(new StringContent("x"), button);
        if (content != null) body.Add(new ByteArrayContent(content), NameOf(fileInput), fileName);
        return await Read(await http.PostAsync(Url, body));
    }

    /// <summary>Sets a control's value by its id or name (a.b$c or its id a_b_c).</summary>
    public void Set(string name, string value) => Form[NameOf(name)] = value;

    public string NameOf(string idOrName)
    {
        if (Form.ContainsKey(idOrName)) return idOrName;
        var m = Regex.Match(Html, "name=\"([^\"]+)\"[^>]*id=\"" + Regex.Escape(idOrName) + "\"");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : idOrName;
    }

    /// <summary>The text of the element with this id (tags stripped, white space folded).</summary>
    public string Text(string id)
    {
        var m = Regex.Match(Html, "<(\\w+)[^>]*id=\"" + Regex.Escape(id) + "\"[^>]*>(.*?)</\\1>", RegexOptions.Singleline);
        return m.Success ? Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "<[^>]+>", " ")), "\\s+", " ").Trim() : "";
    }

    /// <summary>Runs the inline handler (onclick, oninput...) of the element with this id in Node.js, as the browser
    /// would, on a document holding the form's fields; keeps the fields it sets and says whether it lets the post go.</summary>
    public bool Run(string id, string handler)
    {
        string code = Attr(Regex.Match(Html, "<[^>]*id=\"" + Regex.Escape(id) + "\"[^>]*>").Value, handler);
        var fields = Form.ToDictionary(kv => kv.Key.Replace('$', '_'), kv => kv.Value);
        string script = "const v = JSON.parse(process.argv[1]), e = {}; var WebForm_PostBackOptions = function () {}, WebForm_DoPostBackWithOptions = function () {};"
            + " const document = { getElementById: i => e[i] = e[i] || { value: v[i] === undefined ? '' : v[i] } };"
            + " const r = (function () { " + code + " }).call(document.getElementById(process.argv[2]));"
            + " for (const i in e) e[i] = e[i].value; console.log(JSON.stringify({ go: r !== false, e }));";
        var node = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("node") { ArgumentList = { "-e", script, System.Text.Json.JsonSerializer.Serialize(fields), id }, RedirectStandardOutput = true })!;
        var answer = System.Text.Json.JsonDocument.Parse(node.StandardOutput.ReadToEnd()).RootElement;
        node.WaitForExit();
        foreach (var field in answer.GetProperty("e").EnumerateObject()) Form[NameOf(field.Name)] = field.Value.GetString() ?? "";
        return answer.GetProperty("go").GetBoolean();
    }

    public async Task<HttpResponseMessage> Send(HttpRequestMessage request) => await http.SendAsync(request);

    async Task<string> Read(HttpResponseMessage r)
    {
        Url = r.RequestMessage!.RequestUri!.ToString();
        Html = await r.Content.ReadAsStringAsync();
        Assert.True(r.IsSuccessStatusCode, $"{(int)r.StatusCode} at {Url}: {Html}");
        Assert.DoesNotContain("Server Error in", Html);
        Form = ReadForm(Html);
        return Html;
    }

    static Dictionary<string, string> ReadForm(string html)
    {
        var form = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(html, "<input[^>]*>"))
        {
            string tag = m.Value, name = Attr(tag, "name"), type = Attr(tag, "type").ToLowerInvariant();
            if (name == "" || type is "submit" or "button" or "image" or "file") continue;
            if (type is "checkbox" or "radio" && !tag.Contains("checked")) continue;
            form[name] = type is "checkbox" or "radio" && !tag.Contains(" value=") ? "on" : Attr(tag, "value"); // as a browser sends it
        }
        foreach (Match m in Regex.Matches(html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            var options = Regex.Matches(m.Groups[2].Value, "<option([^>]*)>");
            var chosen = options.FirstOrDefault(o => o.Groups[1].Value.Contains("selected")) ?? options.FirstOrDefault();
            if (chosen != null) form[WebUtility.HtmlDecode(m.Groups[1].Value)] = Attr(chosen.Value, "value");
        }
        foreach (Match m in Regex.Matches(html, "<textarea[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            form[WebUtility.HtmlDecode(m.Groups[1].Value)] = WebUtility.HtmlDecode(m.Groups[2].Value).TrimStart('\r', '\n');
        return form;
    }

    static string Attr(string tag, string name)
    {
        var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : "";
    }

    public void Dispose() => http.Dispose();
}
