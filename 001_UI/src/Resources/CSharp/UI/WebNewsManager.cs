/*
 * Checks whether a web news page carries a version marker different from the one stored in
 * PlayerPrefs. A single persistent instance is kept. Update goes from INIT to downloading the
 * page, then parses the marker from the response, retries after ERROR_RETRY_DELAY seconds on
 * error, and sets ready to stop polling. hasNews compares the stored and downloaded markers, and
 * showNews stores the downloaded one as seen before opening newsURL. The parser walks the HTML one
 * character at a time, looking for a div whose id attribute is "version", and takes the text after
 * its opening tag.
 */
using UnityEngine;

[System.Serializable]
public class WebNewsManager : MonoBehaviour
{
	public string newsURL;

	[System.Serializable]
	public enum State
	{
		INIT,
		DOWNLOAD_JSON,
		IDLE
	}
	
	private State state;
	private WWW www;

	private string tempVersion = string.Empty;

	private string netNewsVersion;
	private string localNewsVersion;
	
	private bool ready = false;

	[System.NonSerialized]
	private static string NEWS_KEY = "WEBNEWS_LOCAL_VERSION";

	[System.NonSerialized]
	public static int ERROR_RETRY_DELAY = 60;
	
	[System.NonSerialized]
	private static WebNewsManager instance;
	
	public static WebNewsManager getInstance()
	{
		return instance;
	}
	
	public virtual void Awake()
	{
		// A later copy destroys its own GameObject, so the first instance stays in charge.
		if(instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			localNewsVersion = PlayerPrefs.GetString(NEWS_KEY);
			// Until a download succeeds both markers match, so hasNews returns false.
			netNewsVersion = localNewsVersion;

			instance = this;
			DontDestroyOnLoad(this);
			
			ready = false;
			state = State.INIT;
		}
	}
	
	public virtual bool hasNews()
	{
		return (localNewsVersion != netNewsVersion);
	}
	
	public virtual void showNews()
	{
		localNewsVersion = netNewsVersion;
		PlayerPrefs.SetString(NEWS_KEY, netNewsVersion);
		Application.OpenURL(newsURL);
	}

	public virtual void Update()
	{
		if(ready)
		{
			return;
		}
		
		switch(state)
		{
			case State.INIT:
			{
				startNewsDownload();
			}
			break;

			case State.DOWNLOAD_JSON:
			{
				if(www.isDone)
				{
					if(www.error != null)
					{
						Debug.Log("Error, trying JSON download later again...");

						// Invoke calls startNewsDownload by name after the delay; meanwhile IDLE
						// does nothing, and the restart sets DOWNLOAD_JSON again.
						Invoke("startNewsDownload", ERROR_RETRY_DELAY);

						state = State.IDLE;
					}
					else
					{
						netNewsVersion = parseNewsVersionFromHTML(www.text);
						Debug.Log("NEWS VERSION IN HTML IS '" + netNewsVersion + "'");
						Debug.Log("LOCAL VERSION IS '" + localNewsVersion + "'");
						state = State.IDLE;
						// Once ready is set, Update returns at once, so after a success the page
						// is not downloaded again.
						ready = true;

						Debug.Log("All done, web news ready");
					}
				}
			}
			break;

			case State.IDLE:
			{
			}
			break;
		}
	}


	private void startNewsDownload()
	{
		Debug.Log("Downloading webnews JSON from " + newsURL + "...");

		www = new WWW (newsURL);
		
		state = State.DOWNLOAD_JSON;
	}



	private bool isWhiteSpace(char c)
	{
		return c == ' '
			|| c == '\r'
			|| c == '\n'
			|| c == '\t';
	}

	private void parseVersionText(System.CharEnumerator se)
	{
		// read before =
		while(se.Current != '>')
			se.MoveNext();
		
		se.MoveNext();
		
		while(se.Current != '<')
		{
			// Text is collected up to the next '<', so inner markup ends the version early, and
			// surrounding whitespace is kept.
			tempVersion += se.Current;
			se.MoveNext();
		}
	}



	private void parseDiv(System.CharEnumerator se)
	{
		string attribute = null;
		string attributeValue;
		
		while(se.Current != '>')
		{
			attribute = string.Empty;
			attributeValue = string.Empty;

			if(!isWhiteSpace(se.Current))
			{
				while(!isWhiteSpace(se.Current))
				{
					if(se.Current == '=')
						break;

					if(se.Current == '>')	// inevitable
						break;

					attribute += se.Current;
					se.MoveNext();
				}
				
				while(isWhiteSpace(se.Current))
					se.MoveNext();
				
				if(se.Current == '=')
				{
					se.MoveNext();
					
					while(isWhiteSpace(se.Current))
						se.MoveNext();
					
					while(!isWhiteSpace(se.Current))
					{
						if(se.Current == '>')	// inevitable
							break;

						attributeValue += se.Current;
						se.MoveNext();
					}
				}

				// Values keep their quotes, so only a double-quoted id matches; e.g. id =
				// "version" gives attribute id and a value that includes the quotes.
				if(attribute == "id" && attributeValue == "\"version\"")
					parseVersionText(se);				
			}
			else
				se.MoveNext();
		}
	}
	
	private void parseTag(System.CharEnumerator se)
	{
		se.MoveNext();
		
		while(isWhiteSpace(se.Current))
			se.MoveNext();

		string tag = string.Empty;

		while(!isWhiteSpace(se.Current) && se.Current != '>')
		{
			tag += se.Current;
			se.MoveNext();
		}
		
		if(tag.ToLower() == "div")
			parseDiv(se);
	}



	private string parseNewsVersionFromHTML(string html)
	{
		System.CharEnumerator se = html.GetEnumerator();
		
		try
		{
			// Each '<' hands the shared enumerator to parseTag, which advances it; the outer loop
			// resumes wherever that parse stopped.
			while(se.MoveNext())
			{
				if(se.Current == '<')
					parseTag(se);
			}
		}
		catch(System.InvalidOperationException)
		{
			// the page ended inside a tag or the version's text
		}

		return tempVersion;
	}
}
