/*
 * Queues web requests and starts at most one per frame: Send appends an HttpUnit, and Update takes
 * the oldest, builds its WWW, publishes it in currentWWW and runs its coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HttpHandler : MonoBehaviour {
	private List<HttpUnit> _list;
	public WWW currentWWW;

	static public HttpHandler instance; 
	bool isLock;


	void Awake()
	{
		// The last Awake sets the static instance, and the object survives scene loads.
		instance = this;
        DontDestroyOnLoad(gameObject);
        _list = new List<HttpUnit>();
	}
	//[不改变名字] 发送请求

	public void Send(WWW www,string name,byte[] context,Dictionary<string, string> header,IEnumerator action)
	{
		HttpUnit unit = new HttpUnit(www,name,context,header,action);
		_list.Add(unit);
	}
	// Update is called once per frame
	void Update () 
	{
		if(_list!=null&&_list.Count>0)
		{
			HttpUnit mUnit = _list[0];
			// The WWW given to Send is replaced here by one built from name as URL, context as
			// body and header.
			mUnit.www = new WWW(mUnit.name, mUnit.context, mUnit.header);
			IEnumerator con = mUnit.acon;

			currentWWW = null;
			// Set before StartCoroutine because the coroutine runs up to its first yield
			// immediately and can read this request there.
			currentWWW = mUnit.www;

			StartCoroutine(con);
			_list.RemoveAt(0);
	
	
	
		}
	}


}
public class HttpUnit
{
	public WWW www;
	public string name;
	public byte[] context;
	public Dictionary<string, string> header;
	public IEnumerator acon;
	public HttpUnit(WWW www,string name,byte[] context,Dictionary<string, string> header,IEnumerator action)
	{
		this.www = www;
		this.name = name;
		this.context =context;
		this.header = header;
		this.acon = action;
	}
}
