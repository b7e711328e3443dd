using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Zendelix.Engine.AndroidEx;

namespace Zendelix.Engine
{
    /// <summary>
    /// Downloads images with a limit on parallel requests and keeps each one on disk, so the next
    /// request for the same address is answered from the file.
    /// </summary>
    public class ImageDownloader
    {
        readonly ThrottledHttp _http;
        readonly HashSet<Uri> _scheduled = new HashSet<Uri>();
        string _storage;

        public ImageDownloader(int maxParallel)
        {
            _http = new ThrottledHttp(maxParallel);
        }

        /// <summary>
        /// Sets the folder of the image files; null picks "images" in the app's cache directory.
        /// </summary>
        public void InitStorage(string path)
        {
            _storage = path ?? Path.Combine(Compatibility.GetCacheDirectory(), "images");
            Directory.CreateDirectory(_storage);
        }

        string FileFor(Uri uri)
        {
            if (_storage == null)
                InitStorage(null);
            using (var sha = SHA1.Create())
                return Path.Combine(_storage, BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(uri.AbsoluteUri))).Replace("-", ""));
        }

        /// <summary>
        /// Hands back the image as a bitmap. A failed download gives the fallback's image when
        /// there is a fallback; a second request for an address still downloading throws
        /// ImageAlreadyScheduledException.
        /// </summary>
        public async Task<object> GetImageAsync(Uri uri, bool forceDownload, Func<Task<object>> fallback = null, CancellationTokenSource cancellationTokenSource = null)
        {
            var file = FileFor(uri);
            if (forceDownload || !File.Exists(file))
            {
                lock (_scheduled)
                {
                    if (!_scheduled.Add(uri))
                        throw new ImageAlreadyScheduledException();
                }
                try
                {
                    using (var response = await _http.Get(uri, cancellationTokenSource))
                    using (var input = response.GetResponseStream())
                    using (var memory = new MemoryStream())
                    {
                        await input.CopyToAsync(memory);
                        File.WriteAllBytes(file, memory.ToArray());
                    }
                }
                catch (WebException) when (fallback != null)
                {
                    return await fallback();
                }
                finally
                {
                    lock (_scheduled)
                        _scheduled.Remove(uri);
                }
            }
            var bytes = File.ReadAllBytes(file);
            return Android.Graphics.BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
        }
    }
}
