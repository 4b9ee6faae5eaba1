/*
 * Connects the game to the Android activity that hosts Unity, in both directions. Outgoing
 * wrappers call the activity's Java methods through the jo handle that Awake obtains. Incoming
 * overloads, with or without a string argument, forward to LevelManager, MainUI or Game. Instance
 * returns the live object whichever way it came to exist, and Awake replaces the static field with
 * the newest instance.
 */
using DG.Tweening;
using UnityEngine;

public class SDKManager : MonoBehaviour
{
    public static SDKManager instance;
    /// <summary>
    /// Resolves lazily: it reuses the stored instance, otherwise searches the scene including
    /// inactive objects, otherwise creates a new GameObject with the component; each fallback is
    /// logged as a warning.
    /// </summary>
    public static SDKManager Instance
    {
        get
        {
            if (instance == null)
            {

                // 根据class Type查找
                instance = FindObjectOfType<SDKManager>(true);
                if (instance != null)
                {
                    Debug.LogWarning(string.Format("[{0}] FindObjectOfType {1}", Time.time, typeof(SDKManager)), instance);
                }
                else
                {
                    instance = new GameObject(string.Format("{0}", typeof(SDKManager))).AddComponent<SDKManager>();
                    Debug.LogWarning(string.Format("[{0}] new {1}", Time.time, instance));
                }
            }

            return instance;
        }

    }
    private void Awake()
    {

        instance = this;
        // Kept across scene loads, so gotoLevel's reload does not destroy the bridge or its Java
        // handles.
        DontDestroyOnLoad(this.gameObject);
        // The Java class and activity handles are fetched once here; every outgoing wrapper below
        // returns silently while jo is still null.
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
    }
    AndroidJavaClass jc = null;
    AndroidJavaObject jo = null;
    public GameObject Title;
    public GameObject HongBao;

    public void unityLoadead()
    {
        if (jo == null)
        {
            return;
        }
        jo.Call("unityLoadead");
    }
    public void levelWon(int status)
    {
        if (jo == null)
        {
            return;
        }
        jo.Call("levelWon", status);
    }
    public void unity_revive()
    {
        if (jo == null)
        {
            return;
        }
        jo.Call("revive");
    }
    public void unity_restar()
    {
        if (jo == null)
        {
            return;
        }
        jo.Call("restar");
    }
    /// <summary>
    /// LevelManager is only notified after the Java call succeeds in being made, so with no
    /// activity handle nothing opens; the string overload below opens it without calling Java.
    /// </summary>
    public void openRedPacket()
    {
        if (jo == null)
        {
            return;
        }
        jo.Call("openRedPacket");
        LevelManager.instance.openRedPacket();
    }

    public void openRedPacket(string txt)
    {
        LevelManager.instance.openRedPacket();
    }

    /*
    开启复活
    */
    public void revive(string txt)
    {

        LevelManager.instance.revive();
    }
    public void revive()
    {

        LevelManager.instance.revive();
    }
    /*
    开启重新开始
    */
    public void restar(string txt)
    {

        LevelManager.instance.restart();
    }
    public void restar()
    {

        LevelManager.instance.restart();
    }
    /*
    获得道具    
    */
    public void obtainProp(int type)
    {
        if (jo == null)
        {
            return;
        }
        jo.Call("obtainProp", type);

        sendProp(type);
    }
    /*
    发送道具信息
    */
    public void sendProp(string txt)
    {//发送道具信息
        if (int.TryParse(txt, out int type))
        {
            sendProp(type);
            return;
        }
        Debug.Log($"[{Time.time}] sendProp 无效信息 {txt}");
    }
    /*
    发送道具信息
    */
    public void sendProp(int type)
    {
        // Maps the prop type to a sprite and daonum index: 1 gives 1, 2 gives 0, and any other
        // value, including 0 or negatives, gives 2. For example, type 2 stores daonum 0 and shows
        // daojuimg[0].
        int i;
        if (type == 1)
        {
            i = 1;
        }
        else if (type == 2)
        {
            i = 0;
        }
        else
        {
            i = 2;
        }
        MainUI.m_ui.daonum = i;
        // Panel[3] must have a child named "cards" with an Image, and daojuimg must hold at least
        // three sprites.
        MainUI.m_ui.Panel[3].transform.Find("cards").GetComponent<UnityEngine.UI.Image>().sprite = MainUI.m_ui.daojuimg[i];
        MainUI.m_ui.Panel[3].SetActive(true);
    }
    public void closeRedPacket(string txt)
    {
        MainUI.m_ui.WhenUIHongShou();
    }
    public void closeRedPacket()
    {
        MainUI.m_ui.WhenUIHongShou();
    }
    public void gotoLevel(string txt)
    {
        Debug.Log($"[{Time.time}] 关卡 {txt}");
        // Text that is not an integer is only logged; for example "5" becomes level 5.
        if (int.TryParse(txt, out int level))
        {
            gotoLevel(level);
            return;
        }
        Debug.Log($"[{Time.time}] 无效关卡 {txt}");
    }

    public void gotoLevel(int level)
    {
        // The level number is 1-based here and converted to the 0-based value SetLevel takes, so 5
        // sets 4, then the game reloads.
        LevelManager.instance.SetLevel(level-1);
        Game.game.ReLoad();
    }
    public void showRedPacket(string txt)
    {
        // Only the exact text "1" shows the title and red packet; any other text hides both.
        var isShow = txt == "1";
        Debug.Log($"[{Time.time}] {txt}");
        // Unassigned fields are looked up by scene path and cached; if the path is missing nothing
        // changes and the lookup is retried on the next call.
        if (!Title)
        {
            Title= GameObject.Find("GameUI/Panel_Main/Title");
        }
        if (Title)
        {
            Title.SetActive(isShow);
        }
        
        if (!HongBao)
        {
            HongBao= GameObject.Find("GameUI/Panel_Main/hongbao");
        }
        if (HongBao)
        {
            HongBao.SetActive(isShow);
        }

    }

}
