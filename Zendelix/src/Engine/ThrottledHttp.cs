/*
 * Limits how many HTTP GET requests run at once using a semaphore with maxConcurrent slots. Get
 * waits for a slot, optionally cancellable, issues the request through GetResponse and frees the
 * slot in a finally block. Requests accept gzip or deflate and follow redirects, and a
 * cancellation token aborts a request already in flight.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Zendelix.Engine
{
	public class ThrottledHttp
	{
		readonly SemaphoreSlim _throttle;

		public ThrottledHttp(int maxConcurrent)
		{
			_throttle = new SemaphoreSlim(maxConcurrent, maxConcurrent);
		}

		public async Task<WebResponse> Get(Uri uri, CancellationTokenSource cancellationTokenSource = null)
		{
			if (cancellationTokenSource == null)
			{
				// The wait sits outside the try, so a cancelled wait throws without releasing a
				// slot it never took.
				await _throttle.WaitAsync();
			}
			else
			{
				await _throttle.WaitAsync(cancellationTokenSource.Token);
			}

			try
			{
				var response = await GetResponse(uri, cancellationTokenSource);
				if (response == null)
				{
					return await Task.FromResult<WebResponse>(null);
				}
				return response;
			}
			finally
			{
				// Released even when the request throws, so failures cannot use up the slots.
				_throttle.Release();
			}
		}

		public static async Task<WebResponse> GetResponse(Uri uri, CancellationTokenSource cancellationTokenSource = null)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
			request.Headers.Add("Accept-Encoding", "gzip,deflate");
			request.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
			request.AllowAutoRedirect = true;

			if (cancellationTokenSource != null)
			{
				return await GetResponseAsync(request, cancellationTokenSource.Token);
			}
			else
			{
				return await request.GetResponseAsync();
			}
		}

		static async Task<HttpWebResponse> GetResponseAsync(WebRequest request, CancellationToken ct)
		{
			// Cancelling the token aborts the request; disposing the registration once the
			// response arrives stops a late cancel from aborting it. The caller owns the returned
			// response.
			using (ct.Register(request.Abort, false))
			{
				WebResponse response = await request.GetResponseAsync();
				return (HttpWebResponse)response;
			}
		}
	}
}
