// Stands in for the exchange company's back-end server, which is not to be had: the routes the app
// calls through IRefitData, the SMS gateway (each SMS is one console line and is kept in an outbox
// at /sms/{phone}), the bank staff's back office (approving users, moving orders along) and the
// maps directions service. Branches, news, contacts, rates and charges come from data.json;
// registrations, codes and orders live in memory for the life of the process.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null)
    builder.WebHost.UseUrls("http://127.0.0.1:5080", "http://127.0.0.1:80");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
var users = new ConcurrentDictionary<string, User>();
var codes = new ConcurrentDictionary<string, string>();
var outbox = new ConcurrentDictionary<string, string>();
var orders = new List<Order>();

IResult Plain(object value) => Results.Text(JsonSerializer.Serialize(value, json), "application/json; charset=utf-8");
// Most routes answer a JSON string whose value is the JSON of the data, so the app decodes twice.
IResult Wrapped(object value) => Plain(JsonSerializer.Serialize(value, json));

app.MapGet("/api/Locations", () => Wrapped(data["Locations"]));
app.MapGet("/api/News", () => Wrapped(data["News"]));
app.MapGet("/api/ContactUs", () => Wrapped(data["ContactUs"]));
app.MapGet("/api/Charges", () => Plain(data["Charges"]));
app.MapGet("/api/DDTTRates", () => Plain(data["DDTTRates"]));

app.MapGet("/api/Rates", () => Plain(new
{
    RootObject = new
    {
        Code = 200,
        Data = new { Date_time = DateTime.Now.ToString("dd-MMM-yyyy hh:mm tt", CultureInfo.InvariantCulture), Rates = data["Rates"] }
    }
}));

app.MapPost("/api/PhoneVerification", (string phone) =>
{
    var code = Random.Shared.Next(100000, 1000000).ToString();
    codes[phone] = code;
    outbox[phone] = "Your verification code is " + code;
    Console.WriteLine($"SMS to {phone}: {outbox[phone]}");
    return Plain("Success");
});

app.MapGet("/sms/{phone}", (string phone) => outbox.TryGetValue(phone, out var text) ? Results.Text(text) : Results.NotFound());

app.MapPost("/api/PhoneVerification/Code", (string phone, string code) =>
    Plain(codes.TryGetValue(phone, out var sent) && sent == code ? "Success" : "Invalid"));

app.MapPost("/api/RegisterUser", (User user, bool isUpdate) =>
{
    // The app keeps what it gets as a new local row only when UID is 0, so users are kept with UID 0.
    user.UID = 0;
    if (!isUpdate)
        return Plain(users.TryAdd(user.PhoneNumber, user) ? "Success" : "Alraedy Exist");
    if (!users.TryGetValue(user.PhoneNumber, out var old))
        return Plain("Not Found");
    user.CreatedDateTime ??= old.CreatedDateTime;
    users[user.PhoneNumber] = user;
    return Plain("Updated");
});

app.MapGet("/api/RegisterUser/{phone}", (string phone) => Wrapped(users.GetValueOrDefault(phone)));

app.MapGet("/api/RegisterUser", (string phone, string cnic) =>
{
    var user = users.GetValueOrDefault(phone);
    return Wrapped(user != null && user.CNIC == cnic ? user : null);
});

app.MapPost("/api/Order", (Order order) =>
{
    lock (orders)
    {
        // UID is the server's order number; ID stays 0 so the app inserts the order as a new row.
        order.ID = 0;
        order.UID = orders.Count + 1;
        order.Status = "Pending";
        order.CreatedDateTime = order.ModifiedDateTime = DateTime.Now;
        orders.Add(order);
        return Wrapped(order);
    }
});

app.MapGet("/api/Orders", (string phone, string cnic) =>
{
    lock (orders)
        return Wrapped(orders.Where(x => x.phoneNumber == phone && x.CNIC == cnic).ToList());
});

app.MapPost("/backoffice/approve", (string phone) =>
{
    if (!users.TryGetValue(phone, out var user))
        return Results.NotFound();
    user.IsActive = true;
    return Results.Text("Approved " + phone);
});

app.MapPost("/backoffice/orders/{uid}/status", (int uid, string status) =>
{
    lock (orders)
    {
        var order = orders.Find(x => x.UID == uid);
        if (order == null)
            return Results.NotFound();
        order.Status = status;
        order.ModifiedDateTime = DateTime.Now;
        return Results.Text($"Order {uid}: {status}");
    }
});

app.MapGet("/maps/api/directions/json", (string origin, string destination) =>
{
    var from = origin.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
    var to = destination.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
    var step = new { start_location = new { lat = from[0], lng = from[1] }, end_location = new { lat = to[0], lng = to[1] } };
    return Plain(new { routes = new[] { new { legs = new[] { new { steps = new[] { step } } } } } });
});

app.Run();

class User
{
    public int UID { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string PhoneNumber { get; set; }
    public string RegisterationNo { get; set; } = "";
    public string CNIC { get; set; }
    public byte[] CnicFrontImage { get; set; }
    public byte[] CnicBackImage { get; set; }
    public DateTime? CreatedDateTime { get; set; }
    public DateTime? ModifiedDateTime { get; set; }
    public byte[] ProfilePicture { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
}

class Order
{
    public int ID { get; set; }
    public int UID { get; set; }
    public string ProductOrdered { get; set; }
    public string Currency { get; set; }
    public double Amount { get; set; }
    public double Amount_get_pay { get; set; }
    public string Charges { get; set; }
    public string preferredBranch { get; set; }
    public string comments { get; set; }
    public string Status { get; set; }
    public DateTime Order_ExpiryTime { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public DateTime ModifiedDateTime { get; set; }
    public string Client_Name { get; set; }
    public string CNIC { get; set; }
    public string phoneNumber { get; set; }
}
