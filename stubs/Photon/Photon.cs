// Stand-in for Photon PUN (a game's server, not rebuilt): offline unless the host joins its room.
using System;

public enum PhotonTargets { All, Others, MasterClient }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer
{
    public string NickName = "";
}

public static class PhotonNetwork
{
    public static bool connected;
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public bool isMine = true;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters) { throw new NotImplementedException(); }
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) { throw new NotImplementedException(); }
}
