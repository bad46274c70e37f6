/*
 * Wraps a reply dictionary together with the caller's context, the callback and, for failures
 * built by APIManager, the original request. It copies the keys status, action, data, error,
 * errorLong and token into read-only properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONSS;

public class APIResponse
{
	IDictionary _dict; //everything itself
	string _status; //ok, fail
	string _action; //may be login, logout, surveys...
	string _error;	//error code
	string _error_description;//long error description
	object _data; //data payload
	string _token; //returned token
	object _context; //context optionally passed to the request
	APIRequest _request;
	APIManager._ResponseCallback _callback;

	public APIRequest Request { get { return _request; } }
	public APIManager._ResponseCallback Callback { get { return _callback; } }
	public IDictionary Dict { get { return _dict; } }
	public string Action { get { return _action; } }
	public object Data { get { return _data; } }
	public string Error { get { return _error; } }
	public string ErrorDescription { get { return _error_description; } }
	public string Status { get { return _status; } }
	public string Token { get { return _token; } }
	public object Context { get { return _context; } }

	public APIResponse(IDictionary dict, object context, APIManager._ResponseCallback callback = null, APIRequest req = null)
	{
		_request = req;
		_dict = dict;
		_context = context;
		_callback = callback;
		// An absent key leaves its field null, and a non-string value read with as also gives
		// null. A null dictionary throws here.
		if(_dict.Contains("status")) _status = _dict["status"] as string;
		if(_dict.Contains("action")) _action = _dict["action"] as string;
		if(_dict.Contains("data")) _data = _dict["data"];
		if(_dict.Contains("error")) _error = _dict["error"] as string;
		if(_dict.Contains("errorLong")) _error_description = _dict["errorLong"] as string;
		if(_dict.Contains("token")) _token = _dict["token"] as string;
	}

	//query if the response was success
	public bool IsResponseSuccess()
	{
		// Success needs a status of exactly "ok", so a missing status counts as failure.
		return _status == "ok";
	}
}
