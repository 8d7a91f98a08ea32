// Stand-in for the web API's ASP.NET request (HttpContext with Server.MapPath), used by tests and the example.
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Newtonsoft.Json;

namespace AspNetStandIn
{
    /// <summary>
    /// Stands in for the web API's ASP.NET request, for the tests and the example: runs a job that
    /// takes an HttpContext inside a real ASP.NET application domain, whose site folder holds the
    /// host's assemblies (bin), its configuration (web.config) and the e-mail templates, so
    /// Server.MapPath finds them. The job must not capture variables (it crosses
    /// into the other domain); it gets its arguments as strings and its result comes back as JSON.
    /// </summary>
    public class AspNetHost : MarshalByRefObject
    {
        private static readonly Lazy<AspNetHost> host = new Lazy<AspNetHost>(Create);

        public static string Run(Func<HttpContext, string[], object> job, params string[] args)
        {
            return host.Value.RunInSite(job, args);
        }

        public string RunInSite(Func<HttpContext, string[], object> job, string[] args)
        {
            var context = new HttpContext(new SimpleWorkerRequest("default.aspx", "", new StringWriter()));
            HttpContext.Current = context;
            return JsonConvert.SerializeObject(job(context, args));
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        private static AspNetHost Create()
        {
            var binDir = AppDomain.CurrentDomain.BaseDirectory;
            var siteDir = Path.Combine(Path.GetTempPath(), "beltedor-site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(siteDir, "bin"));
            foreach (var file in Directory.GetFiles(binDir))
            {
                File.Copy(file, Path.Combine(siteDir, "bin", Path.GetFileName(file)));
            }
            Directory.CreateDirectory(Path.Combine(siteDir, "EmailTemplate"));
            foreach (var file in Directory.GetFiles(Path.Combine(binDir, "EmailTemplate")))
            {
                File.Copy(file, Path.Combine(siteDir, "EmailTemplate", Path.GetFileName(file)));
            }
            File.Copy(typeof(AspNetHost).Assembly.Location + ".config", Path.Combine(siteDir, "web.config"));
            return (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", siteDir);
        }
    }
}
