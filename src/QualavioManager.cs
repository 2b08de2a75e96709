/*
 * Picks the game server address and the fastest file server at startup. The CheckQualavio
 * coroutine reads the server address from one file and a list of file server addresses from
 * another. It times a request to each address and passes the quickest to NetUtil. IsAllReady turns
 * true only after this finishes, and stays false if either file fails to load.
 */
using System.Collections;
using UnityEngine;

public class QualavioManager : MonoBehaviour
{
	float startTime;
	bool isRead = false;


	string fastFileServer = string.Empty;
	int counter = 3;
	float fastestTimer = 9999f;
	
	public void Initialize()
	{
	}

	public bool IsAllReady()
	{
		return isRead;
	}

	public IEnumerator CheckQualavio()
	{
		// ip 와 port list 제일 빠른놈 체크 (그놈으로 변경)
		WWW www = new WWW ( NetUtil.s_patchURL + "serverconfig.txt" );
		yield return www;

		if ( www.error != null )
			yield break;
		else
		{
			string val = www.text;

			// The config must hold at least two comma-separated fields, IP then port.
			string[] serverConfig = val.Split( new string[] { "," }, System.StringSplitOptions.None );

			string ip = serverConfig[ 0 ];
			string port = serverConfig[ 1 ];

			NetUtil.GameServerIP( ip, port );
		}

		WWW wwwIP = new WWW ( NetUtil.s_patchURL + "iplist.txt" );
		yield return wwwIP;
		
		if ( wwwIP.error != null )
			yield break;
        else
        {
			string val = wwwIP.text;

			string[] ipList = val.Split( new string[] { "," }, System.StringSplitOptions.None );

			fastFileServer = ipList[ 0 ];
			counter = ipList.Length - 1;

			// Addresses are probed from last to first, and if none succeeds the first address is
			// kept. For a,b,c timed at an error, 0.1 and 0.3, b wins.
			while ( counter >= 0 )
			{	// 차단되면 7초 걸림..
			
				startTime = Time.realtimeSinceStartup;				
				
				WWW checkIp = new WWW ( ipList[ counter ] );
				yield return checkIp;				
				// Only a probe that finishes without an error can win.
				if ( checkIp.isDone && checkIp.error == null )
				{
					float lapTime = Time.realtimeSinceStartup - startTime;
					if ( lapTime < fastestTimer )
					{
						fastestTimer = lapTime;
						fastFileServer = ipList[ counter ];
					}
           
           			Debug.Log( lapTime + " - " + ipList[ counter ] );
				}

				counter--;
				
				yield return null;
			}
		}

		NetUtil.GameDataIP( fastFileServer );
		
		yield return new WaitForSeconds( 0.5f );

		isRead = true;
	}
}
