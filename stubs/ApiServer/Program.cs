// Stand-in for the REST API server, which is not in this repo: an in-memory ASP.NET Core app that
// serves the routes the request models in 001 name and replies with the response models in 001.
// It also stands in for e-mail: each key it would mail is written to its console.
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using RestApiTemplate.Models;
using RestApiTemplate.Models.Response.Auth;

var users = new ConcurrentDictionary<string, User>(StringComparer.OrdinalIgnoreCase);
var sessions = new ConcurrentDictionary<string, User>();

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors(cors => cors.AddDefaultPolicy(policy => policy.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader()));
var app = builder.Build();
app.UseCors();

IResult Reply(ApiResponseBase response) => Results.Content(JsonConvert.SerializeObject(response), "application/json");

string NewToken(User user)
{
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    sessions[token] = user;
    return token;
}

User SignedIn(HttpContext context)
{
    var header = context.Request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") && sessions.TryGetValue(header.Substring(7), out var user) ? user : null;
}

bool UseKey(User user, string key)
{
    if (user.Key == null || user.Key != key)
        return false;
    user.Key = null;
    return true;
}

void MailKey(User user)
{
    user.Key = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
    Console.WriteLine($"Mail to {user.Email}: your key is {user.Key}");
}

app.MapPost("/auth/register", async (HttpContext context) =>
{
    var form = await context.Request.ReadFormAsync();
    var user = new User { Email = form["Email"], FullName = form["FullName"], Username = form["Username"], Password = form["Password"] };
    if (!users.TryAdd(user.Email, user))
        return Results.Text("This e-mail is already registered.", statusCode: 409);
    MailKey(user);
    return Reply(new RegisterResponse(NewToken(user)));
});

app.MapPost("/auth/login", async (HttpContext context) =>
{
    var form = await context.Request.ReadFormAsync();
    if (!users.TryGetValue(form["Email"].ToString(), out var user) || user.Password != form["Password"])
        return Results.Text("Wrong e-mail or password.", statusCode: 401);
    return Reply(new LoginResponse(NewToken(user), user.Verified, user.Username));
});

app.MapPost("/auth/email-verification", async (HttpContext context) =>
{
    var user = SignedIn(context);
    if (user == null)
        return Results.Text("Not signed in.", statusCode: 401);
    var form = await context.Request.ReadFormAsync();
    if (!UseKey(user, form["EmailVerifKey"]))
        return Results.Text("Wrong key.", statusCode: 400);
    user.Verified = true;
    return Reply(new EmailVerificationResponse(NewToken(user)));
});

app.MapMethods("/auth/email-verification", new[] { "PATCH" }, (HttpContext context) =>
{
    var user = SignedIn(context);
    if (user == null)
        return Results.Text("Not signed in.", statusCode: 401);
    MailKey(user);
    return Reply(new EmailVerificationResendResponse());
});

app.MapPost("/auth/forgotten-password", async (HttpContext context) =>
{
    var form = await context.Request.ReadFormAsync();
    if (!users.TryGetValue(form["Email"].ToString(), out var user))
        return Results.Text("No account has this e-mail.", statusCode: 404);
    MailKey(user);
    return Reply(new ForgottenPasswordResponse());
});

app.MapPost("/auth/forgotten-password/complete", async (HttpContext context) =>
{
    var form = await context.Request.ReadFormAsync();
    if (!users.TryGetValue(form["Email"].ToString(), out var user) || !UseKey(user, form["EmailVerifKey"]))
        return Results.Text("Wrong e-mail or key.", statusCode: 400);
    user.Password = form["NewPassword"];
    return Reply(new ForgottenPasswordCompleteResponse());
});

app.MapPost("/auth/change-password", async (HttpContext context) =>
{
    var user = SignedIn(context);
    if (user == null)
        return Results.Text("Not signed in.", statusCode: 401);
    var form = await context.Request.ReadFormAsync();
    if (user.Password != form["OldPassword"])
        return Results.Text("Wrong password.", statusCode: 401);
    user.Password = form["NewPassword"];
    return Reply(new ChangePasswordResponse());
});

app.MapPost("/test", () => Reply(new TestResponse()));
app.MapGet("/test", (HttpContext context) =>
    SignedIn(context) == null ? Results.Text("Not signed in.", statusCode: 401) : Reply(new TestResponse()));
app.MapDelete("/test", (HttpContext context) =>
{
    var user = SignedIn(context);
    if (user == null)
        return Results.Text("Not signed in.", statusCode: 401);
    return user.Verified ? Reply(new TestResponse()) : Results.Text("E-mail not verified.", statusCode: 403);
});

app.Run();

/// <summary>
/// One registered account, kept in memory.
/// </summary>
class User
{
    public string Email { get; set; }
    public string FullName { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
    public bool Verified { get; set; }
    public string Key { get; set; }
}
