// Replacement of the lessons portal, a server that can't be had here: https on lessons-portal.example:443
// and http on localhost:3337, its data from data.json beside this file, its state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace LessonsPortal
{
    public static class Portal
    {
        public static JsonObject Data;
        static readonly Dictionary<string, JsonNode> tokens = new Dictionary<string, JsonNode>();

        static string Here([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

        public static void Main() => Start().WaitForShutdown();

        public static WebApplication Start()
        {
            Data = JsonNode.Parse(File.ReadAllText(Path.Combine(Here(), "data.json"))).AsObject();
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            var certificate = X509Certificate2.CreateFromPemFile(Path.Combine(Here(), "cert/portal.crt"), Path.Combine(Here(), "cert/portal.key"));
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                kestrel.Listen(IPAddress.Loopback, 443, listen => listen.UseHttps(certificate));
                kestrel.ListenLocalhost(3337);
            });
            WebApplication app = builder.Build();

            app.MapPost("/api/users/getloginzoerobot", (HttpRequest request) =>
                Results.Json(new JsonArray(Robots().Where(r => Is(r, "robot_id", request.Form["robot_id"])).Select(r => r.DeepClone()).ToArray())));

            app.MapPost("/api/users/loginzoerobot", (HttpRequest request) =>
            {
                IFormCollection form = request.Form;
                JsonArray robots = Data["robots"].AsArray();
                lock (Data)
                {
                    robots.Remove(Robots().FirstOrDefault(r => Is(r, "robot_id", form["robot_id"])));
                    robots.Add(new JsonObject
                    {
                        ["robot_id"] = (string)form["robot_id"], ["idunits"] = int.Parse(form["idunits"]), ["db"] = (string)form["db"],
                        ["idusers"] = int.Parse(form["idusers"]), ["password"] = (string)form["password"],
                        ["idusertype"] = int.Parse(form["idusertype"]), ["micro"] = int.Parse(form["micro"]),
                    });
                }
                return Results.Ok();
            });

            app.MapPost("/api/users/updatezoerobotmicro", (HttpRequest request) =>
            {
                JsonNode robot = Robots().FirstOrDefault(r => Is(r, "robot_id", request.Form["robot_id"]));
                if (robot == null) return Results.NotFound();
                robot["micro"] = int.Parse(request.Form["micro"]);
                return Results.Ok();
            });

            app.MapPost("/api/users/loginaluno", (HttpRequest request) =>
            {
                JsonNode pupil = Pupil(request.Form);
                if (pupil == null) return Results.Unauthorized();
                string token = Guid.NewGuid().ToString("N");
                lock (tokens) tokens[token] = pupil;
                return Results.Json(new JsonObject { ["token"] = token });
            });

            app.MapPost("/api/courses/listaluno", (HttpRequest request) =>
            {
                JsonNode pupil = Logged(request.Form);
                if (pupil == null) return Results.Unauthorized();
                return Results.Json(new JsonArray(pupil["courses"].AsArray().Select(enrolment => new JsonObject
                {
                    ["idcourses"] = (int)enrolment["idcourses"],
                    ["name"] = Data["courses"].AsArray().First(c => (int)c["idcourses"] == (int)enrolment["idcourses"])["name"].DeepClone(),
                    ["idclasses"] = (int)enrolment["idclasses"],
                }).ToArray()));
            });

            // Class "99" asks for every lesson of the course.
            app.MapPost("/api/classes/list", (HttpRequest request) =>
            {
                JsonNode pupil = Logged(request.Form);
                string course = request.Form["idcourses"], turma = request.Form["idclasses"];
                if (pupil == null) return Results.Unauthorized();
                if (!pupil["courses"].AsArray().Any(e => Is(e, "idcourses", course))) return Results.Forbid();
                return Results.Json(new JsonObject
                {
                    ["response"] = new JsonArray(Data["lessons"].AsArray()
                        .Where(l => Is(l, "idcourses", course) && (turma == "99" || Is(l, "turma", turma)))
                        .OrderBy(l => (int)l["ordem"]).Select(l => l.DeepClone()).ToArray()),
                });
            });

            app.MapPost("/api/users/itensaluno", (HttpRequest request) =>
            {
                JsonNode pupil = Pupil(request.Form);
                if (pupil == null) return Results.Unauthorized();
                return Results.Json(new JsonObject { ["eyes"] = pupil["eyes"].DeepClone(), ["cheek"] = pupil["cheek"].DeepClone() });
            });

            app.StartAsync().Wait();
            return app;
        }

        public static IEnumerable<JsonNode> Robots() => Data["robots"].AsArray().ToList();

        static bool Is(JsonNode node, string field, string value) => node[field]?.ToString() == value;

        static JsonNode Pupil(IFormCollection form) =>
            Data["pupils"].AsArray().FirstOrDefault(p => Is(p, "idusers", form["idmatricula"]) && Is(p, "db", form["banco"]) && Is(p, "password", form["senha"]));

        static JsonNode Logged(IFormCollection form)
        {
            lock (tokens) return tokens.TryGetValue(form["token"].ToString(), out JsonNode pupil) ? pupil : null;
        }
    }
}
