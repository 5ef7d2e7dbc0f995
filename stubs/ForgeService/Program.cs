// Stand-in for the cloud translation service, one console program on this machine. It serves the
// routes that the SDK stand-in (stubs/Autodesk.Forge) and ForgeManager call:
//   GET    authentication/v1/authorize?redirect_uri=...   plain sign-in: redirects at once to
//          redirect_uri#access_token=<new>&token_type=Bearer&expires_in=3599
//   GET    userprofile/v1/users/@me                        the profile, for a token it issued
//   GET    userprofile/v1/users/@me/picture?size=N         a blank placeholder picture (PNG)
//   POST   oss/v2/buckets; PUT, DELETE oss/v2/buckets/{bucket}/objects/{object} (a bucket
//          that was not made yet is made by its first object, as the program's own bucket is
//          taken to exist on the service)
//   POST   derivativeservice/v2/registration; DELETE derivativeservice/v2/registration/{design}
//   GET    modelderivative/v2/designdata/{design}/manifest[/{derivativeUrn}]
// Translation is a plain stand-in: a registered job is "inprogress" for a few seconds, then
// "success" with one derivative, the source file taken out of the uploaded zip and named with the
// export type; "failed" when the object is missing or is no zip.
// Settings (environment): FORGE_STANDIN_URL (default http://127.0.0.1:8085/), FORGE_STANDIN_DATA
// (the folder for buckets, registrations and derivatives; default forge-standin in the temp
// folder), FORGE_STANDIN_DELAY (seconds in progress, default 5), FORGE_STANDIN_USER (the user's
// name, default the login name).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ForgeService
{
    class Program
    {
        const string ObjectUrnPrefix = "urn:adsk.objects:os.object:";
        const string DerivativeUrnPrefix = "urn:adsk.viewing:fs.file:";

        static readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();
        static string baseUrl, dataFolder, userName;
        static TimeSpan delay;

        static void Main()
        {
            baseUrl = Setting("FORGE_STANDIN_URL", "http://127.0.0.1:8085/");
            dataFolder = Setting("FORGE_STANDIN_DATA", Path.Combine(Path.GetTempPath(), "forge-standin"));
            delay = TimeSpan.FromSeconds(double.Parse(Setting("FORGE_STANDIN_DELAY", "5")));
            userName = Setting("FORGE_STANDIN_USER", Environment.UserName);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl.TrimEnd('/') + "/");
            listener.Start();
            Console.WriteLine("Service stand-in on {0}, data in {1}", baseUrl, dataFolder);
            // Requests are served one at a time on this thread, in arrival order, whereas the
            // service serves them concurrently; a slow handler holds up every other caller.
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    Answer(context.Response, 500, ex.Message);
                }
                context.Response.Close();
            }
        }

        static string Setting(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        static void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string[] path = request.RawUrl.Split('?')[0].Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            string route = string.Join("/", path.Take(3));
            Console.WriteLine("{0} {1}", request.HttpMethod, request.RawUrl);

            if (route == "authentication/v1/authorize")
            {
                // Only redirect_uri is read, and client_id, response_type and scope are not
                // checked, whereas the service rejects an unknown client.
                string redirectUri = request.QueryString["redirect_uri"];
                if (string.IsNullOrEmpty(redirectUri))
                {
                    Answer(response, 400, "redirect_uri is missing");
                    return;
                }
                string token = Guid.NewGuid().ToString("N");
                lock (tokens)
                {
                    tokens[token] = DateTime.UtcNow.AddSeconds(3599);
                }
                response.Redirect(redirectUri + "#access_token=" + token + "&token_type=Bearer&expires_in=3599");
                return;
            }
            if (route == "userprofile/v1/users" && path.Length == 5 && path[4] == "picture")
            {
                int size;
                int.TryParse(request.QueryString["size"], out size);
                Answer(response, 200, BlankPicture(Math.Max(1, Math.Min(size, 360))), "image/png");
                return;
            }
            if (!SignedIn(request))
            {
                Answer(response, 401, "a token issued here is needed");
                return;
            }

            string method = request.HttpMethod;
            if (route == "userprofile/v1/users" && path.Length == 4 && path[3] == "@me")
            {
                Answer(response, 200, Profile());
            }
            else if (route == "oss/v2/buckets" && path.Length == 3 && method == "POST")
            {
                string bucket = (string)JObject.Parse(ReadBody(request))["bucketKey"];
                string folder = Path.Combine(dataFolder, "buckets", bucket);
                bool exists = Directory.Exists(folder);
                Directory.CreateDirectory(folder);
                Answer(response, exists ? 409 : 200, new JObject { ["bucketKey"] = bucket });
            }
            else if (route == "oss/v2/buckets" && path.Length == 6 && path[4] == "objects")
            {
                HandleObject(request, response, path[3], path[5]);
            }
            else if (route == "derivativeservice/v2/registration")
            {
                HandleRegistration(request, response, path);
            }
            else if (route == "modelderivative/v2/designdata" && path.Length >= 5 && path[4] == "manifest" && method == "GET")
            {
                if (path.Length == 5)
                {
                    HandleManifest(response, path[3]);
                }
                else
                {
                    HandleDerivative(response, path[3], path[5]);
                }
            }
            else
            {
                Answer(response, 404, "no such route");
            }
        }

        static bool SignedIn(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"] ?? "";
            DateTime due;
            lock (tokens)
            {
                return header.StartsWith("Bearer ") && tokens.TryGetValue(header.Substring(7), out due) && DateTime.UtcNow < due;
            }
        }

        static JObject Profile()
        {
            JObject images = new JObject();
            foreach (int size in new[] { 20, 40, 50, 58, 80, 120, 360 })
            {
                images["sizeX" + size] = baseUrl.TrimEnd('/') + "/userprofile/v1/users/@me/picture?size=" + size;
            }
            return new JObject
            {
                ["userId"] = "USER-" + userName.ToUpperInvariant(),
                ["userName"] = userName,
                ["emailId"] = userName + "@localhost",
                ["profileImages"] = images
            };
        }

        static byte[] BlankPicture(int size)
        {
            using (Bitmap bitmap = new Bitmap(size, size))
            using (MemoryStream memory = new MemoryStream())
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                }
                bitmap.Save(memory, ImageFormat.Png);
                return memory.ToArray();
            }
        }

        static void HandleObject(HttpListenerRequest request, HttpListenerResponse response, string bucket, string objectName)
        {
            string file = ObjectFile(bucket, objectName);
            if (request.HttpMethod == "PUT")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (FileStream stream = File.Create(file))
                {
                    request.InputStream.CopyTo(stream);
                }
                // The answer lacks sha1, contentType and location, which the storage service's
                // upload answer also carries.
                Answer(response, 200, new JObject
                {
                    ["bucketKey"] = bucket,
                    ["objectKey"] = objectName,
                    ["objectId"] = ObjectUrnPrefix + bucket + "/" + objectName,
                    ["size"] = new FileInfo(file).Length
                });
            }
            else if (request.HttpMethod == "DELETE" && File.Exists(file))
            {
                File.Delete(file);
                Answer(response, 200, "");
            }
            else
            {
                Answer(response, 404, "no such object");
            }
        }

        static void HandleRegistration(HttpListenerRequest request, HttpListenerResponse response, string[] path)
        {
            Directory.CreateDirectory(Path.Combine(dataFolder, "registrations"));
            if (request.HttpMethod == "POST" && path.Length == 3)
            {
                string body = ReadBody(request);
                string design = (string)JObject.Parse(body)["design"];
                File.WriteAllText(RegistrationFile(design), body);
                Answer(response, 200, new JObject { ["result"] = "success" });
            }
            else if (request.HttpMethod == "DELETE" && path.Length == 4 && File.Exists(RegistrationFile(path[3])))
            {
                File.Delete(RegistrationFile(path[3]));
                string outputFolder = DerivativeFolder(path[3]);
                if (Directory.Exists(outputFolder))
                {
                    Directory.Delete(outputFolder, true);
                }
                Answer(response, 200, new JObject { ["result"] = "success" });
            }
            else
            {
                Answer(response, 404, "no such registration");
            }
        }

        static void HandleManifest(HttpListenerResponse response, string design)
        {
            string registration = RegistrationFile(design);
            if (!File.Exists(registration))
            {
                Answer(response, 404, "no such registration");
                return;
            }

            // The manifest has no type, hasThumbnail, region or version fields, which the
            // service's manifests carry.
            JObject manifest = new JObject { ["urn"] = design, ["derivatives"] = new JArray() };
            if (DateTime.UtcNow - File.GetLastWriteTimeUtc(registration) < delay)
            {
                manifest["status"] = "inprogress";
                manifest["progress"] = "0% complete";
            }
            else
            {
                string exportType = (string)JObject.Parse(File.ReadAllText(registration)).SelectToken("registerType.__defaults__.export.to.type");
                string output = Translate(design, exportType);
                manifest["status"] = output == null ? "failed" : "success";
                manifest["progress"] = "complete";
                if (output != null)
                {
                    JObject resource = new JObject { ["urn"] = DerivativeUrnPrefix + design + "/output/" + output, ["role"] = exportType, ["type"] = "resource" };
                    JObject child = new JObject { ["role"] = exportType, ["type"] = "geometry", ["children"] = new JArray(resource) };
                    ((JArray)manifest["derivatives"]).Add(new JObject { ["status"] = "success", ["outputType"] = exportType, ["children"] = new JArray(child) });
                }
            }
            Answer(response, 200, manifest);
        }

        /// <summary>
        /// Takes the source file out of the registered object's zip, once, and names it with the
        /// export type. Returns the derivative's file name, or null when the job fails.
        /// </summary>
        static string Translate(string design, string exportType)
        {
            string outputFolder = DerivativeFolder(design);
            if (Directory.Exists(outputFolder))
            {
                return Path.GetFileName(Directory.GetFiles(outputFolder).FirstOrDefault());
            }

            string objectId = Encoding.UTF8.GetString(Convert.FromBase64String(Base64Padded(design)));
            string[] bucketAndKey = objectId.Replace(ObjectUrnPrefix, "").Split(new[] { '/' }, 2);
            if (!objectId.StartsWith(ObjectUrnPrefix) || bucketAndKey.Length < 2 || !File.Exists(ObjectFile(bucketAndKey[0], bucketAndKey[1])))
            {
                return null;
            }
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(ObjectFile(bucketAndKey[0], bucketAndKey[1])))
                {
                    ZipArchiveEntry source = zip.Entries.FirstOrDefault(e => e.Name != "");
                    if (source == null)
                    {
                        return null;
                    }
                    string output = Path.GetFileNameWithoutExtension(source.Name) + "." + exportType;
                    Directory.CreateDirectory(outputFolder);
                    source.ExtractToFile(Path.Combine(outputFolder, output));
                    return output;
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        static void HandleDerivative(HttpListenerResponse response, string design, string derivativeUrn)
        {
            string prefix = DerivativeUrnPrefix + design + "/output/";
            string file = derivativeUrn.StartsWith(prefix) ? Path.Combine(DerivativeFolder(design), Path.GetFileName(derivativeUrn.Substring(prefix.Length))) : "";
            if (File.Exists(file))
            {
                Answer(response, 200, File.ReadAllBytes(file), "application/octet-stream");
            }
            else
            {
                Answer(response, 404, "no such derivative");
            }
        }

        static string Base64Padded(string urlSafe)
        {
            string text = urlSafe.Replace('-', '+').Replace('_', '/');
            return text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
        }

        static string ObjectFile(string bucket, string objectName)
        {
            return Path.Combine(dataFolder, "buckets", Path.GetFileName(bucket), Path.GetFileName(objectName));
        }

        static string RegistrationFile(string design)
        {
            return Path.Combine(dataFolder, "registrations", Path.GetFileName(design) + ".json");
        }

        static string DerivativeFolder(string design)
        {
            return Path.Combine(dataFolder, "derivatives", Path.GetFileName(design));
        }

        static string ReadBody(HttpListenerRequest request)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        static void Answer(HttpListenerResponse response, int status, JToken json)
        {
            Answer(response, status, Encoding.UTF8.GetBytes(json.ToString()), "application/json");
        }

        static void Answer(HttpListenerResponse response, int status, byte[] body, string contentType)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
