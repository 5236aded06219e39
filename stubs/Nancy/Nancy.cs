// Stand-in for the Nancy web framework (Nancy, Nancy.Conventions, Nancy.ModelBinding and
// Nancy.Hosting.Self), which no reachable registry serves. It holds only the members that
// HomeController and NancyBootstrapper use and does their work on HttpListener: route tables with
// {Param} segments (a literal segment beats a parameter), dynamic parameters that convert to int,
// int? and string, Request.Query, Response.AsJson, Bind<T>() from a JSON body, static folders from
// the bootstrapper's conventions, the bootstrapper and modules found by type, and View[...]
// rendering Views/<name> with the subset of the SuperSimpleViewEngine syntax the views use:
// @Model.X, @Each[.X] ... @Current[.X] ... @EndEach, @If.X / @IfNot.X ... @EndIf (@If.HasX: X is
// not empty; inside @Each, X is read from the current item unless it starts with Model.).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Nancy.Conventions;
using Newtonsoft.Json;

namespace Nancy
{
    /// <summary>
    /// Only these three codes exist here; Nancy's enum holds the full set of HTTP status codes.
    /// </summary>
    public enum HttpStatusCode
    {
        OK = 200,
        NotFound = 404,
        InternalServerError = 500
    }

    public class Response
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
        public string ContentType { get; set; } = "text/html; charset=utf-8";
        /// <summary>
        /// A byte array here; in Nancy, Contents is an Action&lt;Stream&gt; that writes the body.
        /// </summary>
        public byte[] Contents { get; set; } = new byte[0];
    }

    public class ResponseFormatter
    {
        public Response AsJson(object model, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            return new Response { StatusCode = statusCode, ContentType = "application/json; charset=utf-8", Contents = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model)) };
        }
    }

    public class Request
    {
        public string Method { get; set; }
        public string Path { get; set; }
        /// <summary>
        /// The whole body as text, read once per request; Nancy gives Body as a stream.
        /// </summary>
        public string Body { get; set; }
        public dynamic Query { get; set; }
    }

    public class DynamicDictionary : DynamicObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public DynamicDictionaryValue this[string name]
        {
            get
            {
                values.TryGetValue(name, out object value);
                return new DynamicDictionaryValue(value);
            }
        }

        internal void Add(string name, object value)
        {
            values[name] = value;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }
    }

    public class DynamicDictionaryValue
    {
        public DynamicDictionaryValue(object value)
        {
            Value = value;
        }

        public object Value { get; }

        /// <summary>
        /// Only string and int conversions exist here; Nancy's value also has HasValue and
        /// conversions to bool, Guid, DateTime and other types.
        /// </summary>
        public static implicit operator string(DynamicDictionaryValue value) => value.Value?.ToString();
        public static implicit operator int(DynamicDictionaryValue value) => Convert.ToInt32(value.Value, CultureInfo.InvariantCulture);
        public static bool operator ==(DynamicDictionaryValue value, object other) => Equals(value?.Value?.ToString(), other?.ToString());
        public static bool operator !=(DynamicDictionaryValue value, object other) => !(value == other);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override string ToString() => Value?.ToString();
    }

    public class RouteBuilder
    {
        internal readonly Dictionary<string, Func<dynamic, dynamic>> Routes = new Dictionary<string, Func<dynamic, dynamic>>();

        public Func<dynamic, dynamic> this[string path]
        {
            set { Routes[path] = value; }
        }
    }

    public class ViewRenderer
    {
        public Response this[string viewName] => this[viewName, null];

        public Response this[string viewName, object model]
        {
            get
            {
                // Reads exactly Views/<viewName> under the base folder on every render, while
                // Nancy searches several view locations and accepts names without an extension.
                string template = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Views", viewName));
                return new Response { Contents = Encoding.UTF8.GetBytes(ViewEngine.Render(template, model)) };
            }
        }
    }

    public class NancyModule
    {
        public RouteBuilder Get { get; } = new RouteBuilder();
        public RouteBuilder Post { get; } = new RouteBuilder();
        public Request Request { get; internal set; }
        public ResponseFormatter Response { get; } = new ResponseFormatter();
        public ViewRenderer View { get; } = new ViewRenderer();
    }

    public class DefaultNancyBootstrapper
    {
        protected virtual void ConfigureConventions(NancyConventions conventions)
        {
            conventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("Content", "Content"));
        }

        internal NancyConventions GetConventions()
        {
            NancyConventions conventions = new NancyConventions();
            ConfigureConventions(conventions);
            return conventions;
        }
    }

    internal static class ViewEngine
    {
        private static readonly Regex EachRegex = new Regex(@"@Each(?:\.Model)?((?:\.\w+)*);?(.*?)@EndEach;?", RegexOptions.Singleline);
        private static readonly Regex IfRegex = new Regex(@"@If(Not)?\.(\w+(?:\.\w+)*);?(.*?)@EndIf;?", RegexOptions.Singleline);
        private static readonly Regex ValueRegex = new Regex(@"@(Model|Current)((?:\.\w+)*);?");

        public static string Render(string template, object model)
        {
            template = EachRegex.Replace(template, each =>
            {
                StringBuilder html = new StringBuilder();
                foreach (object item in Resolve(model, each.Groups[1].Value) as IEnumerable ?? new object[0])
                    html.Append(Substitute(each.Groups[2].Value, model, item));
                return html.ToString();
            });
            return Substitute(template, model, null);
        }

        private static string Substitute(string template, object model, object current)
        {
            template = IfRegex.Replace(template, condition =>
            {
                string path = condition.Groups[2].Value;
                object context = path.StartsWith("Model.") ? model : path.StartsWith("Current.") ? current : current ?? model;
                path = Regex.Replace(path, @"^(Model|Current)\.", "");
                return IsTrue(context, path) != condition.Groups[1].Success ? condition.Groups[3].Value : "";
            });
            return ValueRegex.Replace(template, value => Convert.ToString(Resolve(value.Groups[1].Value == "Model" ? model : current, value.Groups[2].Value), CultureInfo.InvariantCulture));
        }

        private static bool IsTrue(object context, string path)
        {
            object value = Resolve(context, path);
            if (value == null && Regex.IsMatch(path, @"(^|\.)Has\w+$"))
                value = (Resolve(context, Regex.Replace(path, @"Has(\w+)$", "$1")) as IEnumerable)?.Cast<object>().Any();
            return value is bool flag ? flag : value is string || !(value is IEnumerable list) ? value != null : list.Cast<object>().Any();
        }

        private static object Resolve(object value, string path)
        {
            foreach (string name in path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                PropertyInfo property = null;
                for (Type type = value?.GetType(); type != null && property == null; type = type.BaseType)
                    property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                value = property?.GetValue(value);
            }
            return value;
        }
    }
}

namespace Nancy.Conventions
{
    public class NancyConventions
    {
        /// <summary>
        /// Each takes the request path and the root folder and gives the file's response, or null.
        /// </summary>
        public IList<Func<string, string, Response>> StaticContentsConventions { get; } = new List<Func<string, string, Response>>();
    }

    public static class StaticContentConventionBuilder
    {
        public static Func<string, string, Response> AddDirectory(string requestedPath, string contentPath)
        {
            return (path, rootPath) =>
            {
                string prefix = "/" + requestedPath.Trim('/') + "/";
                string folder = Path.GetFullPath(Path.Combine(rootPath, contentPath));
                string file = path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? Path.GetFullPath(Path.Combine(folder, path.Substring(prefix.Length))) : null;
                if (file == null || !file.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(file))
                    return null;
                return new Response { ContentType = System.Web.MimeMapping.GetMimeMapping(file), Contents = File.ReadAllBytes(file) };
            };
        }
    }
}

namespace Nancy.ModelBinding
{
    public static class ModuleExtensions
    {
        /// <summary>
        /// Binds the JSON body of the request; an empty body gives a new T.
        /// </summary>
        public static T Bind<T>(this NancyModule module)
        {
            // Binds only the JSON body; Nancy also binds from the query string, form fields and
            // route parameters, and picks a deserializer by content type.
            T model = JsonConvert.DeserializeObject<T>(module.Request.Body ?? "");
            return model == null ? Activator.CreateInstance<T>() : model;
        }
    }
}

namespace Nancy.Hosting.Self
{
    public class NancyHost
    {
        private readonly HttpListener listener = new HttpListener();
        private NancyConventions conventions;
        private Type[] modules;

        public NancyHost(params Uri[] baseUris)
        {
            foreach (Uri uri in baseUris)
                listener.Prefixes.Add(uri.ToString().TrimEnd('/') + "/");
        }

        public void Start()
        {
            List<Type> types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => x.GetReferencedAssemblies().Any(r => r.Name == typeof(NancyModule).Assembly.GetName().Name))
                .SelectMany(x => x.GetTypes()).Where(x => !x.IsAbstract).ToList();
            Type bootstrapper = types.FirstOrDefault(x => x.IsSubclassOf(typeof(DefaultNancyBootstrapper))) ?? typeof(DefaultNancyBootstrapper);
            conventions = ((DefaultNancyBootstrapper)Activator.CreateInstance(bootstrapper)).GetConventions();
            modules = types.Where(x => x.IsSubclassOf(typeof(NancyModule))).ToArray();

            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Handle(context));
                    }
                    catch (Exception)
                    { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Handle(HttpListenerContext context)
        {
            Response response;
            try
            {
                response = Dispatch(context.Request);
            }
            catch (Exception ex)
            {
                response = new Response { StatusCode = HttpStatusCode.InternalServerError, ContentType = "text/plain", Contents = Encoding.UTF8.GetBytes(ex.ToString()) };
            }

            context.Response.StatusCode = (int)response.StatusCode;
            context.Response.ContentType = response.ContentType;
            context.Response.ContentLength64 = response.Contents.Length;
            context.Response.OutputStream.Write(response.Contents, 0, response.Contents.Length);
            context.Response.Close();
        }

        private Response Dispatch(HttpListenerRequest httpRequest)
        {
            string path = Uri.UnescapeDataString(httpRequest.Url.AbsolutePath);
            foreach (Func<string, string, Response> convention in conventions.StaticContentsConventions)
            {
                Response file = convention(path, AppDomain.CurrentDomain.BaseDirectory);
                if (file != null)
                    return file;
            }

            DynamicDictionary query = new DynamicDictionary();
            foreach (string key in httpRequest.QueryString.AllKeys.Where(x => x != null))
                query.Add(key, httpRequest.QueryString[key]);
            Request request = new Request { Method = httpRequest.HttpMethod, Path = path, Query = query };
            using (StreamReader reader = new StreamReader(httpRequest.InputStream, Encoding.UTF8))
                request.Body = reader.ReadToEnd();

            // A new module per request, as Nancy does; the route with the most literal segments wins.
            NancyModule module = null;
            Func<dynamic, dynamic> action = null;
            DynamicDictionary parameters = null;
            int best = -1;
            foreach (Type type in modules)
            {
                NancyModule candidate = (NancyModule)Activator.CreateInstance(type);
                // Only GET and POST are routed here, so any other method, HEAD included, finds no
                // route and gets 404; Nancy answers HEAD from the GET routes.
                RouteBuilder routes = request.Method == "GET" ? candidate.Get : request.Method == "POST" ? candidate.Post : new RouteBuilder();
                foreach (KeyValuePair<string, Func<dynamic, dynamic>> route in routes.Routes)
                {
                    DynamicDictionary captured = new DynamicDictionary();
                    int score = Match(route.Key, path, captured);
                    if (score > best)
                    {
                        best = score;
                        module = candidate;
                        action = route.Value;
                        parameters = captured;
                    }
                }
            }

            if (action == null)
                return new Response { StatusCode = HttpStatusCode.NotFound };

            module.Request = request;
            object result = action(parameters);
            if (result is HttpStatusCode code)
                return new Response { StatusCode = code };
            // Any other result becomes its ToString text, served as HTML; Nancy runs content
            // negotiation on a returned model.
            return result as Response ?? new Response { Contents = Encoding.UTF8.GetBytes(Convert.ToString(result)) };
        }

        /// <summary>
        /// The number of literal segments of a matching template, or -1.
        /// </summary>
        private static int Match(string template, string path, DynamicDictionary parameters)
        {
            string[] templateParts = template.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] pathParts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (templateParts.Length != pathParts.Length)
                return -1;

            int score = 0;
            for (int i = 0; i < templateParts.Length; i++)
            {
                // A segment counts as a parameter only when it is wholly in braces, and the whole
                // text inside the braces becomes its name, so Nancy's optional {x?} and
                // constrained {x:int} forms are not understood.
                if (templateParts[i].StartsWith("{") && templateParts[i].EndsWith("}"))
                    parameters.Add(templateParts[i].Trim('{', '}'), pathParts[i]);
                else if (string.Equals(templateParts[i], pathParts[i], StringComparison.OrdinalIgnoreCase))
                    score++;
                else
                    return -1;
            }
            return score;
        }
    }
}
