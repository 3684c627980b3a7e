/*
 * Sends SOAP requests to the configured web service and downloads files with resume support.
 * SendRequest wraps a method name and its parameters in a SOAP envelope, posts it through the
 * shared HttpClient and parses the reply as XML. Replies whose root text begins with "Error:" are
 * flagged, failed attempts are retried, and known network failures become
 * ConnectionNotPossibleException. DownloadFileAsync appends to a zip in the personal app folder. A
 * marker file holding the URL and creation date decides whether a partial zip may be resumed.
 * ReadFromStreamAsync copies the body in chunks while reporting progress.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Exceptions;
using Bueffeln.Dtos.Logic;
using Bueffeln.Interfaces;
using Bueffeln.Shared;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Bueffeln.Logic
{
	public class WebServiceConnector : IWebServiceConnector
	{
		/// <summary>
		/// Envelope template for string.Format, where {0} receives the method element built by
		/// GetXmlBody.
		/// </summary>
		const string Soap_Header = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{0}</soap:Body></soap:Envelope>";

		string GetSoap_Url()
		{
			return BueffelnHelper.Config().WebserviceDomain();
		}


		/// <summary>
		/// Overload that always reports a final failure through ExceptionHandler.
		/// </summary>
		public Task<WebServiceResponse> SendRequest(string wsMethod, params KeyValuePair<string, string>[] parameter)
		{
			return SendRequest(wsMethod, true, parameter);
		}

		public async Task<WebServiceResponse> SendRequest(string wsMethod, bool errorReport = true, params KeyValuePair<string, string>[] parameter)
		{
			string errorDataString = string.Empty;
			Exception exception = new Exception("");
			// Up to three attempts are made. ArgumentNullException and InvalidOperationException
			// end the loop at once, and ConnectionNotPossibleException leaves the method directly.
			// Any other exception is retried after a 5 ms pause. Only the first attempt's
			// exception and parameter dump are kept for the final report.
			for (int i = 1; i <= 3; i++)
			{
				try
				{
					// Checked on every attempt, so a lost connection stops the retries before
					// anything is sent.
					if (!BueffelnHelper.GetService<IWebServiceAccess>().ConnectionPossible())
					{
						throw new ConnectionNotPossibleException("ConnectionNotPossible");
					}

					string str = string.Format(Soap_Header, GetXmlBody(wsMethod, parameter));

					using (var content = new StringContent(str))
					using (var request = new HttpRequestMessage(HttpMethod.Post, GetSoap_Url()))
					{
						// The SOAPAction header and the body element carry the same namespace and
						// method name.
						request.Headers.Add("SOAPAction", GetSoapAction(wsMethod));
						request.Headers.Add("appVersion", BueffelnHelper.Config().GetAppVersion());
						request.Method = HttpMethod.Post;
						request.Content = content;
						request.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("text/xml; charset=utf-8");
						HttpResponseMessage response = await BueffelnHelper.GetService<IHttpClientHandler>().GetClient().SendAsync(request);
						// A non-success status throws HttpRequestException, which lands in the
						// general catch and is retried.
						response.EnsureSuccessStatusCode();

						string rawOutput = await response.Content.ReadAsStringAsync();
						// XDocument.Parse throws on a reply that is not XML, and that also goes to
						// the general catch and is retried.
						WebServiceResponse wsResponse = new WebServiceResponse() { WsMethod = wsMethod, Content = XDocument.Parse(rawOutput) };

						// Root.Value is the concatenated text of the root element and all its
						// descendants, so this matches an error reply whatever its element
						// structure. The error is returned to the caller, not thrown.
						if (wsResponse.Content.Root.Value.StartsWith("Error:"))
						{
							wsResponse.ErrorText = wsResponse.Content.Root.Value;
							
							// Drops the first seven characters, the length of the "Error: "
							// prefix, so "Error: abc" becomes "abc". A reply of exactly "Error:"
							// or "Error: " keeps its full text.
							if(wsResponse.ErrorText.Length > 7)
							{
								wsResponse.ErrorText = wsResponse.ErrorText.Substring(7);
							}
							
							// Either of these two markers in the error text sends the GUI back to
							// the login view with a matching logout reason. The response is still
							// returned afterwards.
							if (wsResponse.ErrorText.Contains("UT fehlt"))
							{
								BueffelnHelper.GetService<IGuiAppStartHelper>().SetLoginView(LogoutInfo.AnotherUserLogin);
							}
							else if (wsResponse.ErrorText.Contains("Benutzer nicht vorhanden"))
							{
								BueffelnHelper.GetService<IGuiAppStartHelper>().SetLoginView(LogoutInfo.UserDelete);
							}
						}

						return wsResponse;
					}
				}
				catch (ArgumentNullException e)
				{
					exception = e;
					break;
				}
				catch (System.InvalidOperationException e)
				{
					exception = e;
					break;
				}
				catch (ConnectionNotPossibleException e)
				{
					throw e;
				}
				catch (Exception ex)
				{
					// Only the first failure is recorded: errorDataString lists the method and
					// then each parameter as "key - value" lines.
					if (i == 1)
					{
						errorDataString = "wsMethod - " + wsMethod + Environment.NewLine;
						foreach (var item in parameter)
						{
							errorDataString = errorDataString + item.Key + " - " + item.Value + Environment.NewLine;
						}

						exception = ex;
					}
					Thread.Sleep(5);
				}
			}

			// After the retries, an HttpRequestException whose message contains one of these
			// German or English network texts is rethrown as ConnectionNotPossibleException and is
			// not reported.
			if (exception is HttpRequestException)
			{
				if (exception.Message.Contains("Es besteht anscheinend keine Verbindung zum Internet") ||
						exception.Message.Contains("Zeitüberschreitung bei der Anforderung") ||
						exception.Message.Contains("Die Netzwerkverbindung wurde unterbrochen") ||
						exception.Message.Contains("Die Software hat einen Verbindungsabbruch verursacht") ||
						exception.Message.Contains("No such host is known") ||
						exception.Message.Contains("Network is unreachable") ||
						exception.Message.Contains("Connection timed out") ||
						exception.Message.Contains("Connection refused") ||
						exception.Message.Contains("No route to host"))
				{
					throw new ConnectionNotPossibleException(exception.Message);
				}
			}

			// Every other failure is reported when errorReport is set and then rethrown, including
			// the immediate ArgumentNullException and InvalidOperationException exits. For those
			// two, errorDataString is still empty.
			if (errorReport)
			{
				ExceptionHandler.ReportBackgroundException(exception, false, "Fehler bei SendRequest", errorDataString);
			}
			
			throw exception;
		}

		/// <summary>
		/// Builds the method element with one child per parameter. Keys are inserted as is, values
		/// are XML-escaped.
		/// </summary>
		private string GetXmlBody(string wsMethod, params KeyValuePair<string, string>[] parameter)
		{
			// For example, method GetX with parameter (id, a&b) yields <GetX xmlns=...>
			// <id>a&amp;b</id> </GetX>, with a space after each element.
			string body = string.Format("<{0} xmlns=\"http://www.studyservice.example/WS/\"> ", wsMethod);

			foreach (var kvp in parameter)
			{
				body += string.Format("<{0}>{1}</{0}> ", kvp.Key, System.Security.SecurityElement.Escape(kvp.Value));
			}

			body += string.Format("</{0}>", wsMethod);

			return body;
		}

		private string GetSoapAction(string wsMethod)
		{
			return string.Format("http://www.studyservice.example/WS/{0}", wsMethod);
		}

		/// <summary>
		/// Returns the full zip path once its length equals expectedFileSize, and throws
		/// ReadException when the retries run out. The marker's name comes from fileName and its
		/// text from url and the creation date, so a new URL or date discards any partial zip.
		/// </summary>
		public async Task<string> DownloadFileAsync(string url, long expectedFileSize, DateTime creationfiledate, Action<double, string> progressAction = null, string fileName = "Fragenkatalog")
		{
			string docsPath = BueffelnHelper.GetService<IFileHandler>().GetPersonalAppFolder();
			string file = System.IO.Path.Combine(docsPath, fileName + ".zip");
			string downloadinfoFile = fileName + "lastdownload.txt";
			string downloadinfoText = url + "|" + creationfiledate.ToBueffelnDateFormat();
			bool deleteFragenkatalogZip = true;

			// A matching marker means the zip on disk is a partial download of the same file and
			// may be resumed.
			if(BueffelnHelper.GetService<IFileHandler>().Exists(downloadinfoFile, DirectoryMode.Data))
			{
				string lastDownloadText = await BueffelnHelper.GetService<IFileHandler>().LoadTextAsync(downloadinfoFile, DirectoryMode.Data);
				if(lastDownloadText == downloadinfoText)
				{
					deleteFragenkatalogZip = false;
				}
			}
			
			// Without a matching marker, any existing zip is deleted so the download starts from
			// zero.
			if(deleteFragenkatalogZip && BueffelnHelper.GetService<IFileHandler>().Exists(System.IO.Path.GetFileName(file)))
			{
				BueffelnHelper.GetService<IFileHandler>().Delete(System.IO.Path.GetFileName(file), DirectoryMode.Data);
			}

			using (System.IO.Stream streamTarget = BueffelnHelper.GetService<IFileHandler>().GetFileStream(file))
			{
				streamTarget.Position = streamTarget.Length;

				// A fresh file gets its marker before any byte arrives, so an interrupted download
				// can be resumed by a later call.
				if(streamTarget.Length == 0)
				{
					await BueffelnHelper.GetService<IFileHandler>().SaveTextAsync(downloadinfoFile, downloadinfoText, DirectoryMode.Data);
				}

				// The counter is reset whenever a round adds bytes and raised after each
				// incomplete round. A round that added data therefore leaves it at 1, and five
				// further rounds without data end in the ReadException. From the start, six empty
				// rounds are allowed.
				int retryCounter = 0;
				while (true)
				{
					if (retryCounter > 5){
						throw new ReadException("Fehler beim Download der Datenbank. Keine Verbindung zum Büffeln-Server.");
					}

					HttpClient httpClient = BueffelnHelper.GetService<IHttpClientHandler>().GetClient();
					long existingLength = streamTarget.Length;
					using (var request = new HttpRequestMessage(HttpMethod.Get, url))
					{
						if (existingLength > 0)
						{
							// This is set on this request only. For example, 400 bytes present of
							// 1000 gives a range of 400-999.
							request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(existingLength, expectedFileSize - 1);
						}

						using (HttpResponseMessage response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
						{
							// A failed status throws out of DownloadFileAsync; only short reads
							// inside a successful response are retried.
							response.EnsureSuccessStatusCode();
							if (existingLength > 0 && response.StatusCode != System.Net.HttpStatusCode.PartialContent)
							{
								// The server sent the whole file, so the part on disk is replaced.
								streamTarget.SetLength(0);
								streamTarget.Position = 0;
							}

							using (System.IO.Stream streamSource = await response.Content.ReadAsStreamAsync())
							{
								long lastLength = streamTarget.Length;
								await ReadFromStreamAsync(streamSource, streamTarget, expectedFileSize, progressAction);
								if (streamTarget.Length > lastLength)
								{
									retryCounter = 0;
								}
							}
						}
					}

					// Only an exact length match ends the loop. The marker is deleted, so a later
					// call does not treat the complete zip as resumable and downloads it anew.
					if (streamTarget.Length == expectedFileSize)
					{
						await Task.Delay(25);

						BueffelnHelper.GetService<IFileHandler>().Delete(downloadinfoFile, DirectoryMode.Data);
						break;
					}
					else
					{
						retryCounter++;
						await Task.Delay(500);
					}
				}
			}

			return file;
		}

		/// <summary>
		/// Copies 4096-byte chunks until the source ends or a read throws. A failed read just ends
		/// this round and leaves the retry decision to DownloadFileAsync, which sees whatever bytes
		/// were written.
		/// </summary>
		private async Task ReadFromStreamAsync(System.IO.Stream streamSource, System.IO.Stream streamTarget, long expectedFileSize, Action<double, string> progressAction)
		{
			// Restarts at 0 on every call. On a resumed download the first chunk therefore reports
			// at once, because the percentage counts the bytes already on disk.
			double prevPercentage = 0;
			while (true)
			{
				byte[] buffer = new byte[4096];
				int read = 0;
				
				try
				{
					read = await streamSource.ReadAsync(buffer, 0, buffer.Length);
				}
				catch
				{
					break;
				}

				if (read == 0)
				{
					await Task.Yield();
					break;
				}

				streamTarget.Write(buffer, 0, read);
				
				double currentPercentage = (streamTarget.Length * 100d) / expectedFileSize;
				// Reports when the percentage rose at least one point since the last report or is
				// exactly 100. With a 1,000,000-byte file each 4096-byte chunk adds about 0.41
				// points, so roughly every third chunk reports.
				if (((currentPercentage - prevPercentage) >= 1) || (currentPercentage == 100))
				{
					progressAction?.Invoke(currentPercentage, GetProgressMessage(streamTarget.Length, expectedFileSize));
					prevPercentage = currentPercentage;
				}
			}
		}

		/// <summary>
		/// Uses decimal megabytes and the current culture's N2 format. For example, 1,500,000 of
		/// 12,000,000 bytes shows as "1.50 MB / 12.00 MB" under an English culture.
		/// </summary>
		private string GetProgressMessage(long bytesDownloaded, long fileSize)
		{
			return
				(bytesDownloaded / 1000000d).ToString("N2") + " MB / " +
				(fileSize / 1000000d).ToString("N2") + " MB";
		}
	}
}
