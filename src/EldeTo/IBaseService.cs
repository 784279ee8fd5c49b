using System;
using System.Collections.Generic;

namespace EldeTo
{
    /// <summary>
    /// What every service offers to its BaseService registry.
    /// </summary>
    public interface IBaseService
    {
        string ServiceName { get; }
        void Initialize(Type type, Dictionary<string, string> setup = null);
    }

    /// <summary>
    /// A service that logs a user in.
    /// </summary>
    public interface ILoginService
    {
        bool IsLoggedIn { get; }
        bool Authenticating { get; }
        IUserProfile Profile { get; }
        void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback);
        void Logout();
    }

    /// <summary>
    /// The component beside ServiceManager that decides when and how the player logs in.
    /// </summary>
    public interface ILoginController
    {
        void Initialize();
        bool IsLoginTime();
        void LaunchLoginProcess(Action<bool> callback);
    }

    public delegate void OnInitializeSucceeded<T>(T service);
    public delegate void OnInitializeFailed(ServiceError error);
    public delegate void UserConnected(Inventory inventory);
    public delegate void UserDisconnected(string inventoryId);
    public delegate void InventoryStateChanged();
}
