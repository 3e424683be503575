// Stand-in for the vendor's cloud service (ShortCam II's online account and cloud storage).
// Start: dotnet run --project stubs/CloudService -- --urls http://127.0.0.1:5080 --data <folder>
//   /UserService, /BusinessService   the two SOAP services (UserWS.cs, BusinessWS.cs)
//   GET /CommonService/GetIp         the caller's address
//   GET /CommonService/GetNotify     the newest notice of <data>/notices.json
//   PUT/GET /oss/{bucket}/{key}      the object store, files under <data>/objects
// Accounts, tokens, devices and file records live in memory; SMS codes are "sent" to
// <data>/outbox/<phone>.txt, messages go to <data>/messages.txt, versions come from
// <data>/versions.json.
using System.Text.Json;
using CloudService;
using SoapCore;

var builder = WebApplication.CreateBuilder(args);
string dataDir = Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
Directory.CreateDirectory(dataDir);

builder.Services.AddSoapCore();
builder.Services.AddHttpContextAccessor();
builder.Services.AddSingleton(new CloudState(dataDir));
builder.Services.AddSingleton<IUserWS, UserWS>();
builder.Services.AddSingleton<IBusinessWS, BusinessWS>();

var app = builder.Build();
((IApplicationBuilder)app).UseSoapEndpoint<IUserWS>("/UserService", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
((IApplicationBuilder)app).UseSoapEndpoint<IBusinessWS>("/BusinessService", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);

app.MapGet("/CommonService/GetIp", (HttpContext ctx) =>
    Results.Json(new { code = 200, data = ctx.Connection.RemoteIpAddress?.MapToIPv4().ToString() }));

app.MapGet("/CommonService/GetNotify", () =>
{
    string file = Path.Combine(dataDir, "notices.json");
    var notices = File.Exists(file) ? JsonSerializer.Deserialize<List<Notice>>(File.ReadAllText(file)) : new List<Notice>();
    var newest = notices.OrderByDescending(n => n.id).FirstOrDefault();
    return newest == null
        ? Results.Json(new { code = 404, data = (object)null })
        : Results.Json(new { code = 200, data = newest });
});

app.MapPut("/oss/{bucket}/{**key}", async (string bucket, string key, HttpRequest req) =>
{
    string path = CloudState.ObjectPath(dataDir, bucket, key);
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    using (var fs = File.Create(path))
    {
        await req.Body.CopyToAsync(fs);
    }
    return Results.Ok();
});

app.MapGet("/oss/{bucket}/{**key}", (string bucket, string key) =>
{
    string path = CloudState.ObjectPath(dataDir, bucket, key);
    return File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
});

app.Run();

record Notice(int id, string content);
