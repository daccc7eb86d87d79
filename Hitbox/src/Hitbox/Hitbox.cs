/*
 * Exposes static entry points that read string inputs from one key/value storage object, call a
 * streaming service's REST API over HTTP, and write results into a second storage object. Each
 * method reads its inputs through TryGetProperty and returns E_INVALIDARG when a required value is
 * missing or empty. It then sends its request, records the raw response header, body and status
 * code, and parses the JSON body into named keys. List results are flattened into numbered keys
 * plus a count key. GetBestIngest also pings every ingest server through a shared tester, waits,
 * and ranks the servers by average ping before returning the best ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using System.Diagnostics;

using VHMediaCOMLib;

namespace Hitbox {
public static class Extensions {
/// <summary>
/// Reads one value from the storage object and returns null if the indexer throws for any reason.
/// Callers therefore treat a failed lookup the same as an absent value, and their
/// String.IsNullOrEmpty checks reject both.
/// </summary>
public static string TryGetProperty(this XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage param, string name) {
		string retval = null;
		try {
			retval = param[name];
		} catch {
		
		}
		
		return retval;
		}
}
	/// <summary>
	/// In most methods the raw responseHeader, responseContent and responseCode are stored before
	/// the body is parsed, so a caller can still inspect them when parsing fails and E_FAIL is
	/// returned.
	/// </summary>
	class Hitbox {
		/// <summary>
		/// Per-server record used only by GetBestIngest. It holds the location name and URL from
		/// the ingest list, the index string used as the ping tester's key, and the statistics
		/// copied back from GetStats.
		/// </summary>
		private class IngestWithPings {
			public float average;
			public float jitter;
			public float pingMin;
			public float pingMax;
			public uint count;
			public uint errorCount;

			public string name;
			public string url;
			public string id;
		}
        /// <summary>
        /// Username and password are required and app is optional. The method posts them as a form,
        /// stores the raw response, and on success stores the returned authToken. A body that is
        /// not JSON, or that has no authToken field, makes the parse or the ToString call on a null
        /// token throw, and the catch turns that into E_FAIL.
        /// </summary>
        public static HRESULT GetOAuthInfo(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pParams, XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pResults) {	
			string username = string.Empty, password = string.Empty, app = string.Empty;			
			
			username = pParams.TryGetProperty("username");
			password = pParams.TryGetProperty("password");
			app = pParams.TryGetProperty("app");
			
			//Validate	
			if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password) ) {
					return HRESULT.E_INVALIDARG;
			}
			
		// Example: username "a b" and password "x&y" give "login=a%20b&pass=x%26y". The "&app=..."
		// part is appended only when app is non-empty.
		var parameters = "login=" + Uri.EscapeDataString(username) + "&pass=" + Uri.EscapeDataString(password) + ((!String.IsNullOrEmpty(app) ) ? $"&app={app}" : "");
		byte[] byteArray = Encoding.UTF8.GetBytes (parameters);
		WebRequest request = WebRequest.Create ("https://api.hitbox.tv/auth/token");
		request.Method = "POST";
		request.ContentType = "application/x-www-form-urlencoded";
		// The length comes from the encoded byte array rather than the string, because UTF-8 can
		// use more than one byte per character.
		request.ContentLength = byteArray.Length;
		
		Stream dataStream = request.GetRequestStream();
		dataStream.Write(byteArray, 0, byteArray.Length);
		dataStream.Close();
		WebResponse response = null;
		// GetResponse throws WebException for HTTP error statuses, and ex.Response then carries
		// the error response. Its headers, body and code are still recorded. Response is null only
		// when no HTTP response arrived at all, and that case returns E_FAIL below.
		try {
			response = request.GetResponse ();
		} catch (WebException ex) {			
			response = ex.Response;
		}
		
		if (response != null) {
			pResults["responseHeader"]=response.Headers.ToString();
			using (StreamReader readerr = new StreamReader (response.GetResponseStream ())) {
				pResults["responseContent"]=readerr.ReadToEnd ();
			};

		        pResults["responseCode"]=(response as HttpWebResponse).StatusCode.ToString();
		}
		else {
			return HRESULT.E_FAIL;
		}

			var content=pResults["responseContent"];
			try {
				var responseObj = JObject.Parse (content);				
				var authToken=(responseObj ["authToken"]).ToString ();
				//If successful, store results				
				pResults["authToken"]=authToken;
				
			} catch (Exception ex) {
				return HRESULT.E_FAIL;
			}               
			
			return HRESULT.E_SUCCESS;
        }
		
		/// <summary>
		/// Requires username and authtoken. Stores stream_path, stream_key and
		/// stream_default_ingest_url, then each ingest entry as ingest_location{j} and
		/// ingest_url{j}, numbered from 0. Unlike GetIngestList, which numbers from 1.
		/// </summary>
		public static HRESULT GetStreamKey(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pParams, XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pResults) {			

			string username = string.Empty, authToken = string.Empty;
			
			username = pParams.TryGetProperty("username");
			authToken = pParams.TryGetProperty("authtoken");
			
			//Validate
        	if (String.IsNullOrEmpty (username) || String.IsNullOrEmpty (authToken)) {
				return HRESULT.E_INVALIDARG;
			}

			WebRequest request = WebRequest.Create ($"https://api.hitbox.tv/streamingest/{username}?authToken={authToken}");
			request.Method = "GET";
			request.ContentType = "application/x-www-form-urlencoded";		

			WebResponse response = null;
			try {
				response = request.GetResponse ();
			} catch (WebException ex) {
				response = ex.Response;
			}

			if (response != null) {
				pResults["responseHeader"] = response.Headers.ToString ();
				using (StreamReader readerr = new StreamReader (response.GetResponseStream ())) {
					pResults["responseContent"]=readerr.ReadToEnd();
				}

				pResults["responseCode"]=(response as HttpWebResponse).StatusCode.ToString();
			}
			else {
				return HRESULT.E_FAIL;
			}

			
			var content=pResults["responseContent"];
			try {
				var responseObj = JObject.Parse (content);
				//If successful, store results								
				pResults["stream_path"]=(responseObj ["stream_path"]).ToString ();
				pResults["stream_key"]=(responseObj ["stream_key"]).ToString ();
				pResults["stream_default_ingest_url"]=(responseObj ["stream_default_ingest_url"]).ToString ();
				int j = 0;
				// Example: two entries produce ingest_location0 and ingest_location1 with
				// stream_ingest_list_count "2". If stream_ingest_list is absent, ToArray throws
				// and E_FAIL is returned, but the three keys written above remain in pResults.
				foreach (var ing in (responseObj ["stream_ingest_list"]).ToArray()) {
					pResults[$"ingest_location{j}"] = (ing ["ingest_location"]).ToString ();
					pResults[$"ingest_url{j}"] = (ing ["ingest_url"]).ToString ();
					j++;
				}
				pResults["stream_ingest_list_count"] = j.ToString ();
				
			} catch (Exception ex) {
				return HRESULT.E_FAIL;
			}               
			
			return HRESULT.E_SUCCESS;
		}		

		/// <summary>
		/// Posts a form that reuses the username as description, status and name, with category id
		/// 1. GetResponse is not wrapped here, so a WebException reaches the caller. The body is
		/// stored but not parsed, and E_SUCCESS is returned whenever a response is read.
		/// </summary>
		public static HRESULT CreateChannel(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pParams, XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pResults) {								
			string username = string.Empty, authToken = string.Empty;
			
			username = pParams.TryGetProperty("username");
			authToken = pParams.TryGetProperty("authtoken");
			
			//Validate			
			
			if (String.IsNullOrEmpty (username) || String.IsNullOrEmpty (authToken)) {
				return  HRESULT.E_INVALIDARG;
			}
			var parameters = $"user_name={username}&media_type=live&authToken={authToken}&media_description={username}&media_status={username}&media_name={username}&media_category_id=1";
			byte[] byteArray = Encoding.UTF8.GetBytes (parameters);
			
			WebRequest request = WebRequest.Create ($"https://api.hitbox.tv/media/live/{username}?authToken={authToken}");
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = byteArray.Length;
			
			Stream dataStream = request.GetRequestStream();
			dataStream.Write(byteArray, 0, byteArray.Length);
			dataStream.Close();
			
			WebResponse response = request.GetResponse();
			pResults["responseHeader"]=response.Headers.ToString();
			using (StreamReader readerr = new StreamReader (response.GetResponseStream ())) {
				pResults["responseContent"]=readerr.ReadToEnd ();
			};
			
			pResults["responseCode"]=(response as HttpWebResponse).StatusCode.ToString();

			return HRESULT.E_SUCCESS;
			
			
		}


		/// <summary>
		/// Stores the top-level media_type, then the status and channel fields of the first
		/// livestream entry only. An empty livestream array leaves only media_type stored and still
		/// returns E_SUCCESS. A missing field makes ToString on null throw, giving E_FAIL with
		/// earlier keys already written.
		/// </summary>
		public static HRESULT GetLiveMedia(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pParams, XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pResults) {		
			string username = string.Empty, authToken = string.Empty;
			
			username = pParams.TryGetProperty("username");
			authToken = pParams.TryGetProperty("authtoken");
			
			//Validate
        	if (String.IsNullOrEmpty (username) || String.IsNullOrEmpty (authToken)) {
				return HRESULT.E_INVALIDARG;
			}

			WebRequest request = WebRequest.Create($"https://api.hitbox.tv/media/live/{username}?authToken={authToken}");
			request.Method = "GET";
			request.ContentType = "application/x-www-form-urlencoded";
			
			WebResponse response = request.GetResponse();
			pResults["responseHeader"]=response.Headers.ToString();
			
			using (StreamReader readerr = new StreamReader (response.GetResponseStream ())) {
				pResults["responseContent"]=readerr.ReadToEnd ();
			};
			
			pResults["responseCode"]=(response as HttpWebResponse).StatusCode.ToString();

			var content=pResults["responseContent"];

			try {
				var responseObj = JObject.Parse (content);
				//If successful, store results				
				
				pResults["media_type"]=(responseObj ["media_type"]).ToString();
				foreach (var live in (responseObj ["livestream"]).ToArray()) {
					pResults["media_status"]=(live ["media_status"]).ToString();
					var channel = live ["channel"];
					pResults["user_id"]=(channel ["user_id"]).ToString();
					pResults["user_name"]=(channel ["user_name"]).ToString();
					pResults["user_status"]=(channel ["user_status"]).ToString();
					pResults["user_logo"]=(channel ["user_logo"]).ToString();
					pResults["user_logo_small"]=(channel ["user_logo_small"]).ToString();
					pResults["livestream_count"]=(channel ["livestream_count"]).ToString();
					pResults["channel_link"]=(channel ["channel_link"]).ToString();

					//Only want 1 for now
					break;
				}
				
			} catch (Exception ex) {
				return HRESULT.E_FAIL;
			}               
			
			return HRESULT.E_SUCCESS;
		}		


		/// <summary>
		/// Performs a read-modify-write. The method fetches the current live media, changes only
		/// the values that were passed in, and sends the whole livestream array back with PUT. At
		/// least one of media_category_id and media_status must be non-null; the check uses null
		/// only, so an empty string counts as supplied.
		/// </summary>
		public static HRESULT UpdateLiveMedia(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pParams, XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pResults) {			
			 string username = string.Empty, authToken = string.Empty, media_category_id = string.Empty, media_status = string.Empty;			
			
			username = pParams.TryGetProperty("username");
			authToken = pParams.TryGetProperty("authtoken");
			media_category_id = pParams.TryGetProperty("media_category_id");
			media_status = pParams.TryGetProperty("media_status");
			
			 //Validate			
			 if (String.IsNullOrEmpty (username) || String.IsNullOrEmpty (authToken) || (media_category_id == null && media_status == null)) {
				return HRESULT.E_INVALIDARG;
			}

			 //get current string, modify only what was passed in, submit full string

			WebRequest request;
			request = WebRequest.Create ($"https://api.hitbox.tv/media/live/{username}?authToken={authToken}");
			request.Method = "GET";
			request.ContentType = "application/x-www-form-urlencoded";
			
			var response = request.GetResponse();
			string json = "";
			using (StreamReader readerr = new StreamReader (response.GetResponseStream ())) {
				json = readerr.ReadToEnd ();
			};

			//deserialize results
			JToken[] lives;
			try {
				var responseObj = JObject.Parse (json);
				
				// If the body has no livestream key, the indexer yields null and the ToArray
				// extension throws, so the catch returns E_FAIL before anything is sent.
				lives = responseObj ["livestream"].ToArray ();
			} catch (Exception ex) {
				return HRESULT.E_FAIL;
			}     			
			
			if (lives != null) {
				//Change values
				for (var j = 0; j < lives.Length; j++) {
					// Only the first entry is changed, because the loop breaks on its first pass
					// either way. Example: media_status "Live" with no category replaces that
					// entry's media_status and exits before the category line. An empty array
					// skips the loop and still sends {"livestream":[]}.
					if (media_status != null)
						lives[j]["media_status"] = media_status;
					if (media_category_id == null)
						break;
					lives[j]["media_category_id"] = media_category_id;
					break;
				}
								
				// The body sent contains only the livestream array. Any other top-level fields
				// returned by the GET are not carried over.
				var jsonNew = @"{""livestream"":"+JsonConvert.SerializeObject(lives) + @"}";
				
				// Writes the outgoing JSON to the trace listeners. The response body is traced the
				// same way further down.
				Trace.WriteLine(jsonNew);
				
				var parametersUpdate = jsonNew;
				byte[] byteArrayUpdate = Encoding.UTF8.GetBytes (parametersUpdate);				
				var requestUpdate = WebRequest.Create($"https://api.hitbox.tv/media/live/{username}?authToken={authToken}");
				requestUpdate.Method = "PUT";
				requestUpdate.ContentType = "application/x-www-form-urlencoded";
				requestUpdate.ContentLength = byteArrayUpdate.Length;

				var dataStreamUpdate = requestUpdate.GetRequestStream();
				dataStreamUpdate.Write(byteArrayUpdate, 0, byteArrayUpdate.Length);
				dataStreamUpdate.Close();
				
				// As with the GET above, no WebException is caught here. The PUT's header, body
				// and status code are stored, and the body is also kept in json for the trace
				// below.
				response = requestUpdate.GetResponse();
				pResults["responseHeader"]=response.Headers.ToString();
				using (StreamReader readerr = new StreamReader (response.GetResponseStream ())) {
					pResults["responseContent"]=json=readerr.ReadToEnd ();
				};
				
				Trace.WriteLine(json);
				
		        pResults["responseCode"]=(response as HttpWebResponse).StatusCode.ToString();
				return HRESULT.E_SUCCESS;
			}

			return HRESULT.E_FAIL;
		}
		
		/// <summary>
		/// Needs only a username, with no token. It stores media_views from the status response,
		/// and a body without that field gives E_FAIL.
		/// </summary>
		public static HRESULT GetViewerCount(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pParams, XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pResults) {
			string username = string.Empty;
			
			username = pParams.TryGetProperty("username");
			
			//Validate
        	if (String.IsNullOrEmpty (username)) {
				return HRESULT.E_INVALIDARG;
			}

			WebRequest request = WebRequest.Create ($"https://api.hitbox.tv/media/status/{username}");
			request.Method = "GET";
			request.ContentType = "application/x-www-form-urlencoded";
			
			WebResponse response = request.GetResponse();
			pResults["responseHeader"]=response.Headers.ToString();
			
			using (StreamReader readerr = new StreamReader (response.GetResponseStream ())) {
				pResults["responseContent"]=readerr.ReadToEnd ();
			};
			
			pResults["responseCode"]=(response as HttpWebResponse).StatusCode.ToString();

			var content=pResults["responseContent"];

			try {
				var responseObj = JObject.Parse (content);
				//If successful, store results				
								
				pResults["media_views"]=(responseObj ["media_views"]).ToString();
			} catch (Exception ex) {
				return HRESULT.E_FAIL;
			}
			
			return HRESULT.E_SUCCESS;
		}

		/// <summary>
		/// Expects the body to be a top-level JSON array; an object body makes JArray.Parse throw,
		/// giving E_FAIL. Entries are numbered from 1 because i is incremented before use. Example:
		/// three ingests give ingest_location1 to ingest_location3 and result_count "3".
		/// </summary>
		public static HRESULT GetIngestList(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pParams, XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pResults) {
			 string username = string.Empty, authToken = string.Empty;			
			username = pParams.TryGetProperty("username");
			authToken = pParams.TryGetProperty("authtoken");
			
			//Validate
        	if (String.IsNullOrEmpty (username) || String.IsNullOrEmpty (authToken)) {
				return HRESULT.E_INVALIDARG;
			}

			WebRequest request = WebRequest.Create ($"https://api.hitbox.tv/ingests/{username}?authToken={authToken}");
			request.Method = "GET";
			request.ContentType = "application/x-www-form-urlencoded";
			
			WebResponse response = request.GetResponse();
			pResults["responseHeader"]=response.Headers.ToString();
			
			using (StreamReader readerr = new StreamReader (response.GetResponseStream ())) {
				pResults["responseContent"]=readerr.ReadToEnd ();
			};
			
			pResults["responseCode"]=(response as HttpWebResponse).StatusCode.ToString();
			var content=pResults["responseContent"];
int i = 0;
			try {
				

				var jsonArray = JArray.Parse (content).ToArray ();
				
				foreach (var video in (jsonArray)) {
					i++;
					
					pResults["ingest_location"+i]=(video ["ingest_location"]).ToString ();
					pResults["ingest_url"+i]=(video ["ingest_url"]).ToString ();
				}
				pResults["result_count"]=i.ToString();
				
			} catch (Exception ex) {
				return HRESULT.E_FAIL;
			}
			return HRESULT.E_SUCCESS;
			
		}

		/// <summary>
		/// Requires username and authtoken. The optional count, duration, timeout and interval
		/// strings tune the ping test and the number of results. Parsing uses the invariant
		/// culture, so input digits are read the same on any locale.
		/// </summary>
		public static HRESULT GetBestIngest(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pParams, XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pResults) {					
			string username = string.Empty, authToken = string.Empty;
			
			username = pParams.TryGetProperty("username");
			authToken = pParams.TryGetProperty("authtoken");
			if (String.IsNullOrEmpty (username) || String.IsNullOrEmpty (authToken)) {
				return HRESULT.E_INVALIDARG;
			}

			string countS, durationS, timeoutS, intervalS;
				
			
			countS = pParams.TryGetProperty("count");							
			durationS = pParams.TryGetProperty("duration");					
			timeoutS = pParams.TryGetProperty("timeout");					
			intervalS = pParams.TryGetProperty("interval");

			WebRequest request = WebRequest.Create ($"https://api.hitbox.tv/ingests/{username}?authToken={authToken}");
			request.Method = "GET";
			request.ContentType = "application/x-www-form-urlencoded";
			
			WebResponse response = request.GetResponse();
			pResults["responseHeader"]=response.Headers.ToString();
			
			using (StreamReader readerr = new StreamReader (response.GetResponseStream ())) {
				pResults["responseContent"]=readerr.ReadToEnd ();
			};
			
			pResults["responseCode"]=(response as HttpWebResponse).StatusCode.ToString();

			var content=pResults["responseContent"];
			int newI = 0;
			
			try {
				var jsonArray = JArray.Parse (content).ToArray ();
				
				var ingests = new List<IngestWithPings> ();

				//Ping ingests
				int count, pingTimeout, pingDuration, pingInterval;

				// Example: timeout "abc" falls back to 1000, and timeout "250" parses but is
				// raised to 1000 by the Math.Max below. Duration defaults to 5000 and is later
				// raised to at least 1000.
				if (!int.TryParse (timeoutS, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out pingTimeout))
					pingTimeout = 1000;
				
				if (!int.TryParse (durationS, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out pingDuration))
					pingDuration = 5000;
				
				// If parsing fails, pingInterval is left at 0, which makes the tester use its own
				// default interval.
				int.TryParse (intervalS, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out pingInterval);

				pingTimeout = Math.Max (pingTimeout, 1000);

// A single tester serves every ingest in this call. Each ingest's list index, as a string, is the
// key passed to Start, GetStats and Stop, so the keys are unique within the call.
XSplitPingTester tester = new XSplitPingTester();
			//Start all pings
			
			for (int i = 0; i < jsonArray.Length; i++) {							
				var ingestTest = new IngestWithPings ();				
				ingestTest.name=(jsonArray [i] ["ingest_location"]).ToString ();
				ingestTest.url=(jsonArray [i] ["ingest_url"]).ToString ();
				ingestTest.id=i.ToString();
				
				tester.Start(ingestTest.id, ingestTest.url, pingTimeout, pingInterval);

				ingests.Add (ingestTest);	
			}
				// Pings were started for every ingest above; they run for pingDuration (at least one
				// second) before they are read back below.
				pingDuration = Math.Max (pingDuration, 1000);
				// This blocks the calling thread. The wait happens once for all ingests rather
				// than once per ingest, because every Start call precedes it.
				System.Threading.Thread.Sleep (pingDuration);

				// Each pass reads one ingest's statistics, stops its ping, and then inserts it
				// into the sorted prefix. Insertion moves an entry only to an index at or below j,
				// and entries above j keep their places, so ingests[j] on the next pass is always
				// the next unprocessed entry.
				for (int j = 0; j < ingests.Count (); j++) {
						
				uint numPings, numTimedOut, numError, numResponses, totalPingTime, lowest, highest;
						float average;
						float jitter;
				
						tester.GetStats(ingests[j].id, out numPings, out numTimedOut, out numError, out numResponses, out totalPingTime, out lowest, out highest, out average, out jitter);
						
						tester.Stop(ingests[j].id);						
						
						ingests[j].average = average;
					ingests[j].jitter = jitter;
					ingests[j].count = numPings;
					ingests[j].pingMin = (float)lowest;
					ingests[j].pingMax = (float)highest;
					ingests[j].errorCount = numError;

					// Insertion-sort step over averages: entries 0 to j-1 are already ascending.
					// Trace [10, 30, 20] at j=2: 20<30 sets m=2, then 20>=10 breaks, m-- gives 1,
					// and the entry moves from index 2 to index 1, giving [10, 20, 30]. If the
					// entry is smaller than all earlier ones, the scan ends with m=j+1, m-- gives
					// j, and it is inserted at 0. Equal averages never move, so ties keep list
					// order.
					if (j > 0) {
						int m = 1;

						if (ingests [j].average < ingests [j - m].average) {
							m++;

							for (; m <= j; m++) {
								if (ingests [j].average >= ingests [j - m].average)
									break;
							}

							m--;
							IngestWithPings tmpIngest = ingests [j];
							ingests.RemoveAt (j);
							ingests.Insert (j - m, tmpIngest);
						}
					}
				}

				//Return list
				
				int.TryParse (countS, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out count);
				// A missing or unparseable count leaves 0, which becomes 1, so at least one server
				// is returned whenever the list is non-empty. The loop also stops at the number of
				// ingests, and results are numbered from 1.
				count = Math.Max (count, 1);
				for (var z = 0; z < count && z < ingests.Count (); z++) {
				newI++;

					var ingest=ingests[z];
					
					pResults["ingest_location"+newI]=ingest.name;
					pResults["ingest_url"+newI]=ingest.url;
					// Float and uint values are formatted with ToString() in the current culture,
					// so the decimal separator follows the machine's locale.
					pResults["average_ping"+newI]=ingest.average.ToString();
					pResults["ping_min"+newI]=ingest.pingMin.ToString();
					pResults["ping_max"+newI]=ingest.pingMax.ToString();
					pResults["jitter"+newI]=ingest.jitter.ToString();
					pResults["count"+newI]=ingest.count.ToString();
					pResults["error_count"+newI]=ingest.errorCount.ToString();

					
				}
				
				pResults["result_count"]=newI.ToString();
				// Any exception from parsing, pinging or sorting skips to the E_FAIL return below.
				// The raw response keys stay stored, but no result_count is written.
				return HRESULT.E_SUCCESS;
			} catch (Exception ex) {
			}
			
			return HRESULT.E_FAIL;
			
		}

		/// <summary>
		/// The query is optional: a null value becomes an empty string before escaping, so the
		/// request is still sent. Each category's id and name are stored as category_id{i} and
		/// category_name{i}, numbered from 1, with result_count holding the total.
		/// </summary>
		public static HRESULT GetGames(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pParams, XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pResults) {			
			string query = string.Empty;			
			query = pParams.TryGetProperty("query");
			
			WebRequest request = WebRequest.Create ($"https://api.hitbox.tv/games?q={Uri.EscapeDataString(query ?? string.Empty)}");
			request.Method = "GET";
			request.ContentType = "application/x-www-form-urlencoded";
			
			WebResponse response = request.GetResponse();
			pResults["responseHeader"]=response.Headers.ToString();
			
			using (StreamReader readerr = new StreamReader (response.GetResponseStream ())) {
				pResults["responseContent"]=readerr.ReadToEnd ();
			};
			
			pResults["responseCode"]=(response as HttpWebResponse).StatusCode.ToString();
			
			var content=pResults["responseContent"];
			
			try {
				

				// The body must be an object with a categories array. Otherwise the indexer yields
				// null, ToArray throws, and E_FAIL is returned.
				var jsonArray = JObject.Parse (content) ["categories"].ToArray ();
				
				int i = 0;
				foreach (var game in (jsonArray)) {
					i++;						
					pResults["category_id"+i]=(game["category_id"]).ToString();
					pResults["category_name"+i]=(game ["category_name"]).ToString ();					
				}
				
				pResults["result_count"]=i.ToString();
			} catch (Exception ex) {
				return HRESULT.E_FAIL;
			}
			
			return HRESULT.E_SUCCESS;
		}
    }
}
