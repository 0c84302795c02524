// Stand-in for Unity's WWW and WWWForm: a real HTTP POST of the form through System.Net.Http, started at once and run in the background.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Fields of a form, posted url-encoded.</summary>
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			Fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	/// <summary>One request. isDone turns true when the reply or a failure is in; a coroutine that yields it waits till then.</summary>
	public class WWW : IDisposable, IAwaitable
	{
		static readonly HttpClient Client = new HttpClient();

		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		readonly Task _request;
		string _text = string.Empty;
		string _error;

		/// <summary>Posts the form to the URL.</summary>
		public WWW(string url, WWWForm form)
		{
			_request = Post(url, new FormUrlEncodedContent(form.Fields));
		}

		public bool isDone { get { return _request.IsCompleted; } }

		/// <summary>The reply's body; empty until done.</summary>
		public string text { get { return isDone ? _text : string.Empty; } }

		/// <summary>Null on success; the failure, or the status of a reply that is not 2xx.</summary>
		public string error { get { return isDone ? _error : null; } }

		bool IAwaitable.Ready { get { return isDone; } }

		/// <summary>Stops the request if it is still running.</summary>
		public void Dispose()
		{
			_cancel.Cancel();
		}

		async Task Post(string address, HttpContent content)
		{
			try
			{
				using (HttpResponseMessage reply = await Client.PostAsync(address, content, _cancel.Token).ConfigureAwait(false))
				{
					_text = await reply.Content.ReadAsStringAsync(_cancel.Token).ConfigureAwait(false);
					if (!reply.IsSuccessStatusCode)
						_error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
			finally
			{
				content.Dispose();
			}
		}
	}
}
