// Stand-in for the sign-in and leaderboard service, which can't be had here: it prints what it does.
using UnityEngine;

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public void InIt() => Debug.Log("Sign-in: signed in");

    public void ClickRank() => Debug.Log("Sign-in: leaderboard shown");
}
