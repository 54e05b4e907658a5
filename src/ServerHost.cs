/*
 * Runs a small HTTP server that keeps, in memory, the outcome history of named tests and uses it
 * to order test lists. The constructor starts the listener and one background thread, which takes
 * requests one at a time and passes each to Answer. Answer reads the body as lines and picks a
 * branch by method and path: publish records outcomes, statistics lists them, and adaptive sorts
 * posted names by them. Close stops the listener, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace TechTalk.SpecRun.Server
{
    public class ServerHost : IDisposable
    {
        /// <summary>
        /// Maps each test name to its outcomes in arrival order, joined by spaces, e.g. "Failed
        /// Succeeded".
        /// </summary>
        private readonly Dictionary<string, string> history = new Dictionary<string, string>();
        private readonly HttpListener listener = new HttpListener();

        public ServerHost(string baseAddress)
        {
            // HttpListener prefixes must end in "/", so baseAddress is expected without one.
            listener.Prefixes.Add(baseAddress + "/");
            listener.Start();
            // One thread answers in turn, so the history needs no lock.
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Close()
        {
            listener.Close();
        }

        public void Dispose()
        {
            Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                try
                {
                    Answer(listener.GetContext());
                }
                // Close ends the wait for a request with one of these; a client's hang-up ends its answer.
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException)
                {
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            // Splitting on CR and LF with empty entries removed accepts either line ending and
            // ignores blank or trailing lines.
            string[] lines = new StreamReader(context.Request.InputStream).ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<string> answer = new string[0];
            switch (context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath)
            {
                case "POST /publish":
                    // A name may hold commas, so it runs to the last one.
                    Match[] results = lines.Select(line => Regex.Match(line, "^(.+),(Succeeded|Failed)$")).ToArray();
                    // The batch is all or nothing: one bad line rejects it with 400 and records
                    // none of it, while an empty body records nothing and still gets 200.
                    if (!results.All(result => result.Success))
                        context.Response.StatusCode = 400;
                    else
                        foreach (Match result in results)
                        {
                            string name = result.Groups[1].Value;
                            // Posting "Login,Failed" then "Login,Succeeded" leaves "Failed
                            // Succeeded".
                            history[name] = (history.ContainsKey(name) ? history[name] + " " : "") + result.Groups[2].Value;
                        }
                    break;
                case "GET /statistics":
                    answer = history.Select(test => test.Key + "," + test.Value);
                    break;
                case "POST /adaptive":
                    // Failing and new tests first; OrderBy is stable, so the posted order stays.
                    answer = lines.OrderBy(name => history.ContainsKey(name) && history[name].EndsWith("Succeeded"));
                    break;
                default:
                    // The answer stays empty, so a 404 has no body.
                    context.Response.StatusCode = 404;
                    break;
            }
            context.Response.ContentType = "text/plain; charset=utf-8";
            // Every line, the last included, ends in "\n".
            context.Response.Close(Encoding.UTF8.GetBytes(string.Concat(answer.Select(line => line + "\n"))), false);
        }
    }
}
