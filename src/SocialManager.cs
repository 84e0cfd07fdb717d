using UnityEngine;

/// <summary>
/// Signs the local player in to the platform's game service.
/// </summary>
public static class SocialManager
{
    public static void Start()
    {
        Authenticate();
    }

    /// <summary>
    /// Tries again when the player is not signed in.
    /// </summary>
    public static void TrySyncGC()
    {
        if (!Social.localUser.authenticated)
        {
            Authenticate();
        }
    }

    private static void Authenticate()
    {
        Social.localUser.Authenticate((bool _success) =>
        {
            if (_success)
            {
                Debug.Log("Signed in to the game service");
            }
        });
    }
}
