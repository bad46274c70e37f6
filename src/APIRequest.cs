/*
 * Holds a request's URL, data dictionary and POST flag, set once in the constructor and exposed
 * read-only.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSONSS;

public class APIRequest
{
	IDictionary _data;
	string _url;
	bool _post;

	public string Url { get { return _url; } }
	public IDictionary Data { get { return _data; } }
	public bool Post { get { return _post; } }
	
	public APIRequest(string url, IDictionary data, bool post)
	{
		_url = url;
		_data = data;
		_post = post;
	}
}
