// Stand-in for Photon PUN (a game's server, not rebuilt): a room in this process, offline until the host joins it.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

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
    public static PhotonPlayer player = new PhotonPlayer { NickName = "You" };
    public static PhotonPlayer otherPlayer = new PhotonPlayer { NickName = "Other" };

    // The host joins the room, where one other player is.
    public static void JoinRoom() { connected = true; }

    // A player joining the room: every behaviour hears OnPhotonPlayerConnected.
    public static void PlayerJoined(PhotonPlayer joined)
    {
        foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) Engine.Send(behaviour, "OnPhotonPlayerConnected", joined);
    }
}

public class PhotonView : MonoBehaviour
{
    public int viewID;
    public bool isMine = true;

    // The other player's copy of a view: that player joins the room a moment after the track starts.
    IEnumerator Start()
    {
        if (PhotonNetwork.connected && !isMine)
        {
            yield return new WaitForSeconds(0.5f);
            PhotonNetwork.PlayerJoined(PhotonNetwork.otherPlayer);
        }
    }

    // Calls the [PunRPC] method of that name on the other views of this view in the room (a view is there once it has started).
    public void RPC(string methodName, PhotonTargets target, params object[] parameters) { Call(methodName, parameters); }
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) { Call(methodName, parameters); }

    void Call(string methodName, object[] parameters)
    {
        foreach (var view in FindObjectsOfType<PhotonView>().Where(v => v != this && v.viewID == viewID && v.started))
            foreach (var behaviour in view.gameObject.GetComponents<MonoBehaviour>())
            {
                var method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null && method.IsDefined(typeof(PunRPC))) Engine.Send(behaviour, methodName, parameters);
            }
    }
}
