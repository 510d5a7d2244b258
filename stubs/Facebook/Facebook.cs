// Stand-in for the Facebook plugin's graph client, Prime31.Facebook with Prime31.HTTPVerb, and its
// P31RestKit namespace (the social graph service is not rebuilt here). Graph requests are answered
// from FacebookAndroid's local graph, on a later frame.
using System;
using System.Collections.Generic;

namespace P31RestKit
{
}

namespace Prime31
{
	public enum HTTPVerb
	{
		GET,
		POST
	}

	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
		{
			graphRequest(path, verb, null, completionHandler);
		}

		public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			FacebookManager.later(delegate {
				object result;
				string error = FacebookAndroid.answer(path, verb.ToString(), parameters, out result);
				if (completionHandler != null)
					completionHandler(error, result);
			});
		}
	}
}
