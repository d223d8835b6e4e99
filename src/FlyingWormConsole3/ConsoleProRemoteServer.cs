/*
 * Only logs, when the component wakes, that the remote server is off outside development builds.
 */
using UnityEngine;
using System;

namespace FlyingWormConsole3
{
	public class ConsoleProRemoteServer : MonoBehaviour
	{
		public int port = 51000;
		public bool useNATPunch;

		public void Awake()
		{
			Debug.Log("Console Pro Remote Server is disabled in release mode, please use a Development build or define DEBUG to use it");
		}
	}

}
