using System;
using UnityEngine;
using EldeTo;

/// <summary>
/// Beside ServiceManager: starts the cloud save once the services are up, and once nobody is
/// logged in, logs the player in through PlayerManager, the last user or else a local player.
/// </summary>
public class LoginController : MonoBehaviour, ILoginController
{
	public void Initialize()
	{
		GameSettings.InitCloudSave();
	}

	public bool IsLoginTime()
	{
		return !PlayerManager.Instance.IsLoggedIn;
	}

	public void LaunchLoginProcess( Action<bool> callback )
	{
		PlayerManager.Instance.LoginLocalOrLastUser();
		callback( PlayerManager.Instance.IsLoggedIn );
	}
}
