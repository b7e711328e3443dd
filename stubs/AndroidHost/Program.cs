// The stand-in device's console: `dotnet run --project stubs/AndroidHost -- [--data DIR] [--extra KEY=VALUE] [link]`.
// Unless ZENDELIX_SERVICE_URL and ZENDELIX_SF2_URL are set, it starts the backend replacement on
// 127.0.0.1 and points the app at it. Then it starts the app and reads typed commands:
// dump, tap ID, long ID [N], text ID TEXT, item ID N, menu ID, drop ID FROM TO, fling ID N, touch ID X Y,
// drag ID X1 Y1 X2 Y2, button TEXT, back, wait [MS], network on|off, link URL, rotate, scroll ID,
// search TEXT, quit; and as the device's other apps: pick FILE (answers the waiting picker with the
// file), signin facebook|google|twitter TOKEN (the account a sign-in screen hands over),
// broadcast ACTION [KEY=VALUE].
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var dataFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "zendelix-host");
            string link = null;
            Android.OS.Bundle extras = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) dataFolder = Path.GetFullPath(args[++i]);
                else if (args[i] == "--extra" && i + 1 < args.Length) { var kv = args[++i].Split('=', 2); (extras ??= new Android.OS.Bundle()).PutString(kv[0], kv[1]); }
                else link = args[i];
            }

            if (System.Environment.GetEnvironmentVariable("ZENDELIX_SERVICE_URL") == null || System.Environment.GetEnvironmentVariable("ZENDELIX_SF2_URL") == null)
            {
                var backend = Zendelix.Backend.BackendServer.Start();
                System.Environment.SetEnvironmentVariable("ZENDELIX_SERVICE_URL", backend);
                System.Environment.SetEnvironmentVariable("ZENDELIX_SF2_URL", backend + "/gs.sf2");
                Console.WriteLine("backend " + backend);
            }

            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            }) { IsBackground = true };

            using (var device = Device.Start(dataFolder, link, extras))
            {
                Console.WriteLine("started " + device.Current?.GetType().Name);
                reader.Start();
                while (true)
                {
                    device.Settle(50, 200);
                    if (!commands.TryTake(out var line, 20)) continue;
                    var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0) continue;
                    try
                    {
                        switch (parts[0])
                        {
                            case "quit": return 0;
                            case "dump": Console.Write(device.Dump()); break;
                            case "tap": device.Tap(parts[1]); break;
                            case "long": if (parts.Length > 2) device.LongPressItem(parts[1], int.Parse(parts[2])); else device.LongPress(parts[1]); break;
                            case "text": device.Type(parts[1], parts.Length > 2 ? parts[2] : ""); break;
                            case "item": device.TapItem(parts[1], int.Parse(parts[2])); break;
                            case "menu": device.Menu(parts[1]); break;
                            case "drop": device.Drop(parts[1], int.Parse(parts[2].Split(' ')[0]), int.Parse(parts[2].Split(' ')[1])); break;
                            case "fling": device.Fling(parts[1], int.Parse(parts[2])); break;
                            case "touch":
                                var xy = parts[2].Split(' ');
                                device.Touch(parts[1], float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture));
                                break;
                            case "drag":
                                var p4 = parts[2].Split(' ').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                                device.Drag(parts[1], p4[0], p4[1], p4[2], p4[3]);
                                break;
                            case "button": device.Button(line.Trim().Substring("button".Length).Trim()); break;
                            case "back": device.Back(); break;
                            case "network": Android.Net.ConnectivityManager.Online = parts.Length < 2 || parts[1] != "off"; break;
                            case "link": device.Link(parts[1]); break;
                            case "rotate": device.Rotate(); break;
                            case "scroll": device.Scroll(parts[1]); break;
                            case "search": device.Search(line.Trim().Substring("search".Length).Trim()); break;
                            case "wait": device.Wait(parts.Length > 1 ? int.Parse(parts[1]) : 1000); break;
                            case "pick":
                                var picked = Android.Net.Uri.Parse("content://media/external/file/" + Math.Abs(line.GetHashCode()));
                                lock (Android.Content.ContentResolver.Files) Android.Content.ContentResolver.Files[picked.ToString()] = Path.GetFullPath(line.Trim().Substring(4).Trim());
                                Android.App.ActivityManager.AnswerPending(Android.App.Result.Ok, new Android.Content.Intent().SetData(picked));
                                break;
                            case "signin":
                                var token = parts.Length > 2 ? parts[2] : null;
                                if (parts[1] == "facebook") Xamarin.Facebook.Login.LoginManager.HostToken = token;
                                else if (parts[1] == "google") Android.Gms.Auth.Api.Auth.HostIdToken = token;
                                else if (token == null) Xamarin.Auth.Authenticator.HostAccounts.Remove("Twitter");
                                else Xamarin.Auth.Authenticator.HostAccounts["Twitter"] = new System.Collections.Generic.Dictionary<string, string> { ["oauth_token"] = token, ["oauth_token_secret"] = token };
                                break;
                            case "broadcast":
                                var broadcast = new Android.Content.Intent(parts[1]);
                                if (parts.Length > 2 && parts[2].Split('=', 2) is var kv && kv.Length == 2)
                                    if (bool.TryParse(kv[1], out var flag)) broadcast.PutExtra(kv[0], flag); else broadcast.PutExtra(kv[0], kv[1]);
                                device.App.SendBroadcast(broadcast);
                                break;
                            default: Console.WriteLine("unknown command: " + parts[0]); break;
                        }
                        Console.WriteLine("ok");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                    }
                }
            }
        }
    }
}
