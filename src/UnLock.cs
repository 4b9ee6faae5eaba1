/*
 * Handles one card on the board. Clicking the card moves it to the character, and dragging drops
 * it on a staging slot or a delete slot. Each time a card is taken, its id is recorded and the
 * cards waiting in Game.game.lockdict are checked for release. The GameObject name carries the
 * card's rules: the part before the first '_' is its id, later '_' parts are the ids it waits for,
 * a '-' followed by l or u and then y or b marks a lock or a carried key, and a '~' tail selects a
 * bonus. OnPointerClick, Staging and Delete each call OpenLockName before their BegUnlock variant,
 * because the release passes match against the id lists it fills. Released cards go into
 * Game.game.turntimeobj, and each gets one SureClik 0.5s later that clears its isDes in the same
 * order; keys are counted in Game.game.bykey, moved as the objects in bykeyobj, and parked slots
 * are counted in MainUI.m_ui.bykeypos_queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Linq;

/// <summary>
/// One of these sits on each card GameObject, and all state shared between cards lives on Game.game
/// and MainUI.m_ui. The pointer handlers are virtual, so a subclass can replace them.
/// </summary>
public class UnLock : MonoBehaviour,IDragHandler,IBeginDragHandler,IEndDragHandler,IPointerClickHandler
{
    /// <summary>
    /// While this is true, every pointer handler ignores the card. A click or a delete sets it, and
    /// SureClik sets it back to false for cards it takes from turntimeobj.
    /// </summary>
    [NonSerialized]
    public bool isDes = false;       //己被删除
    /// <summary>
    /// OnBeginDrag sets it, and Staging or Delete clear it when they place the card or snap it
    /// back. OnPointerClick does nothing while it is true.
    /// </summary>
    [NonSerialized]
    public bool isDrag = false;      //正在拖拽
    /// <summary>
    /// A click or a drag start sets this. Hand1Move reads it and stops repeating its hint hand once
    /// the player has touched this card.
    /// </summary>
    [NonSerialized]
    public bool isHandClik = false;      //是否点击过

    /// <summary>
    /// Staging and Delete return the card to this position when it is dropped outside both targets.
    /// </summary>
    private Vector3 originPosition;
    /// <summary>
    /// AddOrDel reads its first letter and first digit run to change the score.
    /// </summary>
    public string number;
    /// <summary>
    /// Target of the 0.22s move that a click starts.
    /// </summary>
    public Vector3 characterPos;
    /// <summary>
    /// Inactive children are included. Their sortingOrder is raised to 1 while dragging and set
    /// back to 0 afterwards.
    /// </summary>
    public SpriteRenderer[] renderers;
   
    //初始化
    public void Awake() 
    {
        originPosition = transform.position;
        // Requires the card to have at least one child; GetChild(0) throws on a card with none.
        number = transform.GetChild(0).name;
        //计算人物的角度和位置
        Vector3 pos = Camera.main.WorldToScreenPoint(MainUI.m_ui.character.transform.position);
        // The character's screen point is given this card's own screen depth, so characterPos lies
        // under the character on screen but keeps the card's distance from the camera.
        characterPos = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, Camera.main.WorldToScreenPoint(transform.position).z));
        //得到罩子
        renderers = GetComponentsInChildren<SpriteRenderer>(true);
    }

    /// <summary>
    /// 名字处理
    /// </summary>
    /// <param name="objname">被处理的字符串</param>
    /// <returns></returns>
    protected string[] UnLockName(string objname)
    {
        // Empty parts are removed before the first part is dropped. Example: "c3_a1_b2" gives
        // ["a1","b2"], "c3__a1" gives ["a1"], and "c3" gives an empty array. A string with no
        // non-empty part makes the length -1, and the array allocation then throws.
        string[] strs = objname.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
        string[] name = new string[strs.Length - 1];
        for (int i = 1, j = 0; i < strs.Length; i++, j++)
        {
            name[j] = strs[i];
        }
        return name;
    }
    /// <summary>
    /// 比较字符串里的对象是否满足要求
    /// </summary>
    /// <param name="unLockName">遍历后存储的名字</param>
    /// <param name="lockName">作为比较的数组</param>
    /// <returns></returns>
    protected bool ComparName(List<string> unLockName, string[] lockName)
    {
        // Returns true when every id in lockName is also in unLockName; order and duplicates do
        // not matter. An empty lockName always passes, because the empty set is a subset of any
        // set. Example: revealed [a1,b2,c3] with required [a1,b2] gives true, and required [a1,d4]
        // gives false.
        HashSet<string> allSet = new HashSet<string>(unLockName);
        HashSet<string> reSet = new HashSet<string>(lockName);
        if (reSet.IsSubsetOf(allSet))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs after a card is used up on the delete slot and follows BegUnlock step for step. The one
    /// difference is that a key carried by the deleted card is first placed on the delete slot, so
    /// whichever key flight follows begins there.
    /// </summary>
    private void BegUnlock_Delete(Dictionary<string, List<GameObject>> lockdict,Dictionary<string, List<string>> unlockname)
    {
        // Here name is this card's own name. A 'u' marks a card that carries a key, and that key
        // object is parked, hidden, on the delete slot at the card's depth.
        if (IfUnlock_by(name))
        {
            Vector3 pos1 = Camera.main.WorldToScreenPoint(MainUI.m_ui.Delete.transform.position);
            Vector3 pos2 = Camera.main.ScreenToWorldPoint(new Vector3(pos1.x, pos1.y, Camera.main.WorldToScreenPoint(transform.position).z));

            // A 'b' in the name selects key object 0, and anything else selects object 1. AddKey
            // counts the same key by 'y' instead.
            if (Ifb(name))
            {
                GameObject key = Game.game.bykeyobj[0];
                key.transform.position = pos2;
                key.SetActive(false);
            }
            else
            {
                GameObject key = Game.game.bykeyobj[1];
                key.transform.position = pos2;
                key.SetActive(false);
            }
        }

        // Becomes true when either pass below starts a key flight. When no flight starts, a key
        // carried by this card flies to a parking slot at the end.
        bool isSound = false;

        // First pass: for each parent name that has revealed ids, test every waiting card under
        // the same parent name in lockdict.
        foreach (var bg in unlockname)
        {

            if (lockdict.ContainsKey(bg.Key) && lockdict[bg.Key].Count != 0)
            {
                for (int i = 0; i < lockdict[bg.Key].Count; i++)
                {
                    GameObject card = lockdict[bg.Key][i];
                    // The lock suffix and any '~' tail are stripped before the requirements are
                    // read. Example: "c3_a1~zd-lb" becomes "c3_a1~zd", then "c3_a1", so the card
                    // waits for ["a1"].
                    string cardName = Regex.Replace(card.name, "-(l|u)(y|b)", "").Split('~')[0];
                    // The test below uses &&, so UnLock_by, which spends a key from
                    // Game.game.bykey for a locked card, runs only after every required id is
                    // already revealed.
                    string[] arrayName = UnLockName(cardName);
                    //除了判断是否满足锁条件，还要判断是否解锁完     
                    if (ComparName(bg.Value, arrayName) && UnLock_by(card.name))
                    {
                        AudioManager.audioManager.Play(1);
                        #region 钥匙
                        // The key is already spent at this point, so the card leaves lockdict now
                        // and no later pass spends another key on it during the 0.5s flight.
                        if (IfLock_by(card.name))
                        {
                            isSound = true;
                            GameObject key = Game.game.bykeyobj[0];
                            if (Ifb(card.name))
                            {
                                key = Game.game.bykeyobj[0];
                            }
                            else
                            {
                                key = Game.game.bykeyobj[1];

                            }
                            key.SetActive(true);
                            // The card keeps its lock suffix until the key arrives. UnLockWait
                            // then drops the suffix, plays the flip and queues SureClik.
                            key.transform.DOMove(card.transform.position, 0.5f).OnComplete(() =>
                            {
                                key.SetActive(false);
                                UnLockWait(card, lockdict);
                            });
                            // RemoveAt(i--) steps the index back, so the loop's i++ lands on the
                            // element that slid into this slot.
                            lockdict[bg.Key].RemoveAt(i--);


                        }
                        else
                        {
                            // A card with no lock flips at once. The Invoke runs on this
                            // component, but SureClik only reads the shared list, so each Add
                            // needs exactly one matching Invoke.
                            Animator animator = card.transform.GetChild(0).GetComponent<Animator>();
                            Game.game.turntimeobj.Add(card);
                            Invoke("SureClik", 0.5f);
                            animator.CrossFade("cards", 0.1f, 0, 0, 0.1f);
                            if (card.name.Contains('~'))
                            {
                                // Started on the released card's own UnLock, so the hint hands are
                                // tied to that card, whose activeInHierarchy Hand1Move checks.
                                card.GetComponent<UnLock>().BegCoroutine(card);
                            }
                            lockdict[bg.Key].RemoveAt(i--);
                        }
                        #endregion
                    }
                    else if (Regex.IsMatch(card.name, "(X|M|N)"))
                    {
                        // A card whose name contains X, M or N and whose requirements are not met
                        // is dropped from lockdict without being unlocked.
                        lockdict[bg.Key].RemoveAt(i--);
                    }
                }
            }

        }

        // Second pass over every list in lockdict. A card whose name, with the suffix stripped,
        // has no '_' waits for nothing, so it gets a key flight and UnLockWait as soon as
        // UnLock_by passes, which includes cards with no lock at all. Looping over a ToList copy
        // lets item.Value.Remove run inside the loop.
        foreach (var item in lockdict)
        {
            foreach (var t in item.Value.ToList())
            {
                // This local hides the component's own name only inside this loop;
                // IfUnlock_by(name) after the loop still reads this card's name.
                string name = t.name;
                if (!Regex.Replace(name, "-(l|u)(y|b)", "").Contains('_'))
                {
                    if (UnLock_by(name))
                    {
                        isSound = true;
                        GameObject key = Game.game.bykeyobj[0];
                        if (Ifb(name))
                        {
                            key = Game.game.bykeyobj[0];
                        }
                        else
                        {
                            key = Game.game.bykeyobj[1];

                        }
                        key.SetActive(true);
                        key.transform.DOMove(t.transform.position, 0.5f).OnComplete(() =>
                        {
                            key.SetActive(false);
                            UnLockWait(t, lockdict);
                        });
                        item.Value.Remove(t);
                    }
                }
            }
        }

        // No flight started, so a key carried by this card is not spent now. It is sent to a
        // parking slot, and UnLockWait shrinks the queue again when a key lands on a card.
        if (!isSound)
        {
            if (IfUnlock_by(name))
            {
                GameObject key = Game.game.bykeyobj[0];
                Vector3 pos1 = MainUI.m_ui.bykeypos[0].transform.position;
                if (Ifb(this.name))
                {
                    key = Game.game.bykeyobj[0];
                }
                else
                {
                    key = Game.game.bykeyobj[1];
                }
                if (MainUI.m_ui.bykeypos_queue.Count == 0)
                {
                    pos1 = MainUI.m_ui.bykeypos[0].transform.position;
                    MainUI.m_ui.bykeypos_queue.Enqueue(1);
                }
                else 
                {
                    pos1 = MainUI.m_ui.bykeypos[1].transform.position;
                    MainUI.m_ui.bykeypos_queue.Enqueue(1);
                }
                key.SetActive(true);
                Vector3 pos2 = Camera.main.WorldToScreenPoint(pos1);
                // The slot is a UI object, so its screen point is projected back at this card's
                // depth, and the key moves in the card's plane.
                Vector3 pos3 = Camera.main.ScreenToWorldPoint(new Vector3(pos2.x, pos2.y, Camera.main.WorldToScreenPoint(transform.position).z));
                key.transform.DOMove(pos3, 0.22f);
            }
            
        }
    }

    /// <summary>
    /// Runs after a card is placed on the staging slot and does only the first pass of BegUnlock.
    /// There is no X/M/N removal, no pass for cards without requirements and no key flight; a
    /// locked card whose key is spent is unlocked at once by renaming it.
    /// </summary>
    private void BegUnlock_Staging(Dictionary<string, List<GameObject>> lockdict, Dictionary<string, List<string>> unlockname)
    {
        foreach (var bg in unlockname)
        {

            if (lockdict.ContainsKey(bg.Key) && lockdict[bg.Key].Count != 0)
            {
                for (int i = 0; i < lockdict[bg.Key].Count; i++)
                {
                    GameObject card = lockdict[bg.Key][i];
                    string cardName = Regex.Replace(card.name, "-(l|u)(y|b)", "").Split('~')[0];
                    string[] arrayName = UnLockName(cardName);
                    //除了判断是否满足锁条件，还要判断是否解锁完     
                    if (ComparName(bg.Value, arrayName) && UnLock_by(card.name))
                    {
                        AudioManager.audioManager.Play(1);
                        #region 钥匙
                        
                            Animator animator = card.transform.GetChild(0).GetComponent<Animator>();
                            Game.game.turntimeobj.Add(card);
                            Invoke("SureClik", 0.5f);
                            animator.CrossFade("cards", 0.1f, 0, 0, 0.1f);
                            if (card.name.Contains('~'))
                            {
                                card.GetComponent<UnLock>().BegCoroutine(card);
                            }
                            // A key spent here unlocks the card as UnLockWait does, by dropping
                            // the lock suffix that CanUnLock_by reads.
                            if (IfLock_by(card.name))
                            {
                                card.name = Regex.Replace(card.name, "-(l|u)(y|b)", "");
                            }
                            lockdict[bg.Key].RemoveAt(i--);
                        
                        #endregion
                    }

                }
            }

        }
        // A key carried by the staged card is parked, hidden, on the staging slot at the card's
        // depth. AddKey is not called on this path.
        if (IfUnlock_by(name))
        {
            Vector3 pos1 = Camera.main.WorldToScreenPoint(MainUI.m_ui.Staging.transform.position);
            Vector3 pos2 = Camera.main.ScreenToWorldPoint(new Vector3(pos1.x, pos1.y, Camera.main.WorldToScreenPoint(transform.position).z));
            if (Ifb(name))
            {
                GameObject key = Game.game.bykeyobj[0];
                key.transform.position = pos2;
                key.SetActive(false);

            }
            else
            {
                GameObject key = Game.game.bykeyobj[1];
                key.transform.position = pos2;
                key.SetActive(false);

            }
        }
    }

    /// <summary>
    /// Public so that another card's release code can start EffectHand on this component, which
    /// then owns the coroutine.
    /// </summary>
    public void BegCoroutine(GameObject card)
    {
        StartCoroutine(EffectHand(card));
    }
    /// <summary>
    /// Half a second after the flip starts, the bonus is chosen by the '~' tail of the card name.
    /// "~zd" adds to daoju[1] and points hand2 at Btn_max, "~zx" adds to daoju[0] and points it at
    /// Btn_min, "~zc" only starts the staging hint, and any other tail adds to daoju[2], the count
    /// Delete spends, then starts the delete hint. The tests run in that order, so a name holding
    /// two tails takes the first match.
    /// </summary>
    public IEnumerator EffectHand(GameObject card)
    {
        yield return new WaitForSeconds(0.5f);
        if (card.name.Contains("~zd"))
        {
            Game.game.daoju[1]++;
            MainUI.m_ui.RefreshDaoju();
            Hand2(MainUI.m_ui.hand2, true);
        }
        else if (card.name.Contains("~zx"))
        {
            Game.game.daoju[0]++;
            MainUI.m_ui.RefreshDaoju();
            Hand2(MainUI.m_ui.hand2, false);
        }
        else if (card.name.Contains("~zc"))
        {
            Hand1(MainUI.m_ui.hand1, true);
        }
        else
        {
            Game.game.daoju[2]++;
            MainUI.m_ui.RefreshDaoju();
            Hand1(MainUI.m_ui.hand1, false);
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Called once per click, after OpenLockName has added this card's id. The first pass releases
    /// cards whose required ids are all revealed under the same parent name, and the second pass
    /// releases cards with no requirements. A locked card has a key object flown to it and is
    /// unlocked by UnLockWait on arrival, while an open card flips straight away.
    /// </summary>
    protected void BegUnlock(Dictionary<string, List<GameObject>> lockdict, Dictionary<string, List<string>> unlockname)
    {
        bool isSound = false;
        foreach (var bg in unlockname)
        {

            if (lockdict.ContainsKey(bg.Key) && lockdict[bg.Key].Count != 0)
            {
                for (int i = 0; i < lockdict[bg.Key].Count; i++)
                {
                    GameObject card = lockdict[bg.Key][i];
                    string cardName = Regex.Replace(card.name, "-(l|u)(y|b)", "").Split('~')[0];
                    string[] arrayName = UnLockName(cardName);
                    //除了判断是否满足锁条件，还要判断是否解锁完     
                    if (ComparName(bg.Value, arrayName) && UnLock_by(card.name))
                    {
                        AudioManager.audioManager.Play(1);
                        #region 钥匙
                        if (IfLock_by(card.name))
                        {
                            isSound = true;
                            GameObject key = Game.game.bykeyobj[0];
                            if (Ifb(card.name))
                            {
                                key = Game.game.bykeyobj[0];
                            }
                            else
                            {
                                key = Game.game.bykeyobj[1];


                            }
                            key.SetActive(true);
                            key.transform.DOMove(card.transform.position, 0.5f).OnComplete(() =>
                            {
                                key.SetActive(false);
                                UnLockWait(card, lockdict);
                            });
                            lockdict[bg.Key].RemoveAt(i--);


                        }
                        else
                        {
                            Animator animator = card.transform.GetChild(0).GetComponent<Animator>();
                            Game.game.turntimeobj.Add(card);
                            Invoke("SureClik", 0.5f);
                            animator.CrossFade("cards", 0.1f, 0, 0, 0.1f);
                            if (card.name.Contains('~'))
                            {
                                card.GetComponent<UnLock>().BegCoroutine(card);
                            }
                            lockdict[bg.Key].RemoveAt(i--);
                        }
                        #endregion
                    }
                    else if (Regex.IsMatch(card.name, "(X|M|N)"))
                    {
                        lockdict[bg.Key].RemoveAt(i--);
                    }
                }
            }

        }

        // Same second pass as in BegUnlock_Delete; a card already removed in the first pass is not
        // seen again here.
        foreach (var item in lockdict)
        {
            foreach (var t in item.Value.ToList())
            {
                string name = t.name;
                if (!Regex.Replace(name, "-(l|u)(y|b)", "").Contains('_'))
                {
                    if (UnLock_by(name))
                    {
                        isSound = true;
                        GameObject key = Game.game.bykeyobj[0];
                        if (Ifb(name))
                        {
                            key = Game.game.bykeyobj[0];
                        }
                        else
                        {
                            key = Game.game.bykeyobj[1];


                        }
                        key.SetActive(true);
                        key.transform.DOMove(t.transform.position, 0.5f).OnComplete(() =>
                        {
                            key.SetActive(false);
                            UnLockWait(t, lockdict);
                        });
                        item.Value.Remove(t);
                    }
                }
            }
        }
        if (!isSound)
        {
            if (IfUnlock_by(name))
            {
                GameObject key = Game.game.bykeyobj[0];
                Vector3 pos1 = MainUI.m_ui.bykeypos[0].transform.position;
                // Both tests here read the clicked card's own name, because the loop local named
                // name has gone out of scope.
                if (Ifb(this.name))
                {
                    key = Game.game.bykeyobj[0];
                }
                else
                {
                    key = Game.game.bykeyobj[1];

                }
                // An empty queue takes bykeypos[0], and any parked key sends this one to
                // bykeypos[1]. Example: with one key parked, Count is 1, so the key goes to slot
                // 1, and a third key also goes there.
                if (MainUI.m_ui.bykeypos_queue.Count == 0)
                {
                    pos1 = MainUI.m_ui.bykeypos[0].transform.position;
                    MainUI.m_ui.bykeypos_queue.Enqueue(1);
                }
                else
                {
                    pos1 = MainUI.m_ui.bykeypos[1].transform.position;
                    MainUI.m_ui.bykeypos_queue.Enqueue(1);
                }
                key.SetActive(true);
                Vector3 pos2 = Camera.main.WorldToScreenPoint(pos1);
                Vector3 pos3 = Camera.main.ScreenToWorldPoint(new Vector3(pos2.x, pos2.y, Camera.main.WorldToScreenPoint(transform.position).z));
                key.transform.DOMove(pos3, 0.22f);

            }
        }
    }

    /// <summary>
    /// Takes the oldest card from Game.game.turntimeobj and clears its isDes, so it can be clicked
    /// or dragged again. Each call is Invoked 0.5s after one Add, so cards come off in the order
    /// they were added. The card taken must have an UnLock component.
    /// </summary>
    void SureClik() 
    {
        if (Game.game.turntimeobj.Count < 0)
        {
            CancelInvoke("SureClik");
            return;
        }
        Game.game.turntimeobj[0].GetComponent<UnLock>().isDes = false;
        Game.game.turntimeobj.RemoveAt(0);
    }
  
    /// <summary>
    /// Finishes a key flight. Dropping the lock suffix means CanUnLock_by no longer asks for a key.
    /// The card is flipped, queued for SureClik and removed from every list in lockdict; if it is
    /// already gone, Remove does nothing.
    /// </summary>
    public void UnLockWait(GameObject card, Dictionary<string, List<GameObject>> lockdict)
    {
        card.name = Regex.Replace(card.name, "-(l|u)(y|b)", "");
        card.transform.GetChild(0).GetComponent<Animator>().CrossFade("cards", 0.1f, 0, 0, 0.1f);
        Game.game.turntimeobj.Add(card);
        Invoke("SureClik", 0.5f);
        foreach (var item in lockdict)
        {
            item.Value.Remove(card);
        }
        //by是钥匙处理
        if (MainUI.m_ui.bykeypos_queue.Count >= 1)
        {
            // Guarded by the count test because Queue.Dequeue throws on an empty queue.
            MainUI.m_ui.bykeypos_queue.Dequeue();
        }
    }
    /// <summary>
    /// Returns true when the character 'l' appears anywhere in the name.
    /// </summary>
    public bool IfLock_by(string name)
    {
        if (!name.Contains('l'))
        {
            return false;
        }
        return true;

    }

    /// <summary>
    /// Returns true when 'u' appears anywhere in the name; callers treat this as the card carrying
    /// a key.
    /// </summary>
    public bool IfUnlock_by(string name)
    {
        if (!name.Contains('u'))
        {
            return false;
        }
        return true;

    }

    /// <summary>
    /// A 'y' selects key counter 1 in AddKey, CanUnLock_by and UnLock_by; without it, counter 0 is
    /// used.
    /// </summary>
    public bool Ify(string name)
    {
        if (!name.Contains('y'))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A 'b' selects bykeyobj[0] as the object to move; without it, bykeyobj[1] is used.
    /// </summary>
    public bool Ifb(string name)
    {
        if (!name.Contains('b'))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true only when no character is 'i' or 'u', so an empty name gives true.
    /// </summary>
    public bool IfNoby(string name)
    {
        if (name.All(c => c != 'i' && c != 'u'))
        {
            return true;
        }
        return false;

    }

    /// <summary>
    /// Adds one key when the name carries 'u': to bykey[1] if the name also has 'y', otherwise to
    /// bykey[0]. Example: "a1-uy" raises bykey[1] by one.
    /// </summary>
    public void AddKey(string name)
    {
        if (IfUnlock_by(name))
        {
            if (Ify(name))
            {
                Game.game.bykey[1]++;
            }
            else
            {
                Game.game.bykey[0]++;
            }
        }
    }

    /// <summary>
    /// Same test as UnLock_by but without spending. The pointer handlers use it, so dragging or
    /// clicking a locked card never costs a key.
    /// </summary>
    public bool CanUnLock_by(string name)
    {
        if (!IfLock_by(name))
        {
            return true;
        }
        if (Ify(name))
        {
            if (Game.game.bykey[1] >= 1)
            {
                return true;
            }
            return false;

        }
        else
        {
            if (Game.game.bykey[0] >= 1)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Names without 'l' pass for free. A locked name spends one key from its counter and returns
    /// true, or returns false with nothing changed when the counter is below one. Example: "c3-ly"
    /// with bykey[1] at 2 returns true and leaves 1.
    /// </summary>
    public bool UnLock_by(string name)
    {
        if (!IfLock_by(name))
        {
            return true;
        }
        if (Ify(name))
        {
            if (Game.game.bykey[1] >= 1)
            {
                Game.game.bykey[1]--;
                return true;
            }
            return false;

        }
        else
        {
            if (Game.game.bykey[0] >= 1)
            {
                Game.game.bykey[0]--;
                return true;
            }
            return false;

        }
    }
    /// <summary>
    /// 存储解锁的名字
    /// </summary>
    /// <param name="unlockname"></param>
    protected void OpenLockName(Dictionary<string, List<string>> unlockname)
    {
        // Adds this card's own id, the part before the first '_', to the list for its parent's
        // name, creating the list on first use. Example: "a1_b2-ly" under parent "bg1" appends
        // "a1" to unlockname["bg1"]. Duplicates are kept, and ComparName ignores them.
        string[] arrayName = Regex.Replace(name, "-(l|u)(y|b)", "").Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
        if (!unlockname.ContainsKey(transform.parent.name))
        {
            unlockname.Add(transform.parent.name, new List<string>());
            unlockname[transform.parent.name].Add(arrayName[0]);
        }
        else
        {
            unlockname[transform.parent.name].Add(arrayName[0]);
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        //隐藏引导动画
        MainUI.m_ui.hand.SetActive(false);
        MainUI.m_ui.handtime = 0;
        isHandClik = true;
        if (!isDes)
        {
            if(!isDrag)
            {
                // A click counts only when the card is neither taken nor being dragged, a locked
                // card has a key available (checked, not spent), and the game has not failed.
                if (CanUnLock_by(name) && !Game.game.isFail)
                {
                    Dictionary<string, List<GameObject>> gamedict = Game.game.gamedict;
                    Dictionary<string, List<GameObject>> lockdict = Game.game.lockdict;

                    Dictionary<string, List<string>> unlockname = Game.game.unlockname;

                    string pname = transform.parent.name;
                    // Finds this card in gamedict under its parent's name by matching names, and
                    // every matching entry is processed. The tween moves this card, while t, the
                    // matching entry, is the one deactivated.
                    foreach (var item in gamedict)
                    {
                        if (item.Key == pname)
                        {
                            foreach (var t in item.Value)
                            {
                                if (name == t.name)
                                {
                                    isDes = true;
                                    AddOrDel(number);
                                    AddKey(name);
                                    // The win check sits in the completion callback, so it runs
                                    // after the card has been deactivated at the end of the 0.22s
                                    // move.
                                    transform.DOMove(characterPos, 0.22f).OnComplete(() =>
                                    {
                                        t.SetActive(false);
                                        Array.ForEach(renderers, r => r.sortingOrder = 0);
                                        AudioManager.audioManager.Play(4);
                                        Game.game.PlayEffect(0);
                                        if (Game.game.IfWin())
                                        {
                                            LevelManager.instance.Win();
                                        }
                                    });
                                    // Must run before BegUnlock, so that this card's id counts for
                                    // the cards waiting on it.
                                    OpenLockName(unlockname);
                                    #region 钥匙锁
                                    if (IfUnlock_by(name))
                                    {

                                        GameObject key = Game.game.bykeyobj[0];
                                        if (Ifb(name))
                                        {
                                            key = Game.game.bykeyobj[0];
                                        }
                                        else
                                        {
                                            key = Game.game.bykeyobj[1];

                                        }
                                        // A carried key's object starts at this card; BegUnlock
                                        // then flies it to a locked card or to a parking slot.
                                        key.transform.position = transform.position;
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                    // Runs once after the search, even when no entry matched.
                    BegUnlock(lockdict, unlockname);
                }
            }
        }
    }
    public virtual void OnDrag(PointerEventData eventData)
    {
        //隐藏引导动画
        MainUI.m_ui.hand.SetActive(false);
        MainUI.m_ui.handtime = 0;
        if (!isDes)
        {
            if (CanUnLock_by(name) && !Game.game.isFail)
            {
                // Sorting order 1 draws the dragged card above the others. OnEndDrag puts it back
                // to 0.
                Array.ForEach(renderers, t => t.sortingOrder = 1);
                // The pointer is moved into the world at the card's current screen depth, so the
                // card follows the finger without changing its distance from the camera.
                Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, Camera.main.WorldToScreenPoint(transform.position).z));
                transform.position = pos;
            }

        }
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {

        MainUI.m_ui.hand.SetActive(false);
        MainUI.m_ui.handtime = 0;
        if (!isDes)
        {
            if (CanUnLock_by(name) && !Game.game.isFail)
                {
                isHandClik = true;
                // Marks the drag so that OnPointerClick ignores a click in the same gesture.
                isDrag = true;
            }
        }
       
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        MainUI.m_ui.hand.SetActive(false);
        MainUI.m_ui.handtime = 0;
        if (!isDes)
        {
            if (CanUnLock_by(name) && !Game.game.isFail)
            {
                // Staging is tried first. Only when it refuses, because the drop is outside the
                // slot or the slot is taken, does Delete get the drop, and Delete either uses the
                // card up or leaves it snapped back.
                if (Staging(eventData))
                {
                    Array.ForEach(renderers, t => t.sortingOrder = 0);
                }
                else
                {
                    Delete(eventData);
                    Array.ForEach(renderers, t => t.sortingOrder = 0);
                }
            }
        }

    }

    private bool Staging(PointerEventData eventData)
    {

        RectTransform pos = MainUI.m_ui.Staging.transform as RectTransform;
        Vector2 startPos;

        // The pointer is turned into MainUI's local rect coordinates and compared with the staging
        // rect as a box of sizeDelta centred on anchoredPosition. Example: anchoredPosition
        // (0,-300) with sizeDelta (200,100) accepts x from -100 to 100 and y from -350 to -250.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(MainUI.m_ui.transform as RectTransform, eventData.position, Camera.main, out startPos);
        Vector2 sizeDelta = pos.sizeDelta;

        // Only one card may sit on the staging slot, and Stagingobj holds it.
        if (Mathf.Abs(startPos.x - pos.anchoredPosition.x) <= sizeDelta.x / 2 && Mathf.Abs(startPos.y - pos.anchoredPosition.y) <= sizeDelta.y / 2 && Game.game.Stagingobj == null)
        {
            Vector3 pos1 = Camera.main.WorldToScreenPoint(pos.position);
            Vector3 pos2 = Camera.main.ScreenToWorldPoint(new Vector3(pos1.x, pos1.y, Camera.main.WorldToScreenPoint(transform.position).z));
            transform.position = pos2;
            isDrag = false;
            gameObject.AddComponent<Staging>();
            Dictionary<string, List<string>> unlockname = Game.game.unlockname;
            Dictionary<string, List<GameObject>> lockdict = Game.game.lockdict;
            // OpenLockName runs before BegUnlock_Staging so that this card's id counts.
            OpenLockName(unlockname);
            BegUnlock_Staging(lockdict, unlockname);
            Game.game.Stagingobj = gameObject;
            // Once disabled, this component no longer receives pointer events from Unity's event
            // system.
            this.enabled = false;
            return true;

        }
        // On a miss, the card goes back to its start position and the drag ends.
        transform.position = originPosition;
        isDrag = false;
        return false;

    }

    private void Delete(PointerEventData eventData)
    {
        RectTransform pos = MainUI.m_ui.Delete.transform as RectTransform;
        Vector2 startPos;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(MainUI.m_ui.transform as RectTransform, eventData.position, Camera.main, out startPos);
        Vector2 sizeDelta = pos.sizeDelta;

        // Same box test on the delete slot, and a delete charge must remain in daoju[2].
        if (Mathf.Abs(startPos.x - pos.anchoredPosition.x) <= sizeDelta.x / 2 && Mathf.Abs(startPos.y - pos.anchoredPosition.y) <= sizeDelta.y / 2 && Game.game.daoju[2]>0)
        {
            Game.game.daoju[2]--;
            // The new charge count is saved under "del", floored at zero.
            PlayerPrefs.SetInt("del", Game.game.daoju[2] < 0 ? 0 : Game.game.daoju[2]);
            MainUI.m_ui.RefreshDaoju();

            Dictionary<string, List<GameObject>> gamedict = Game.game.gamedict;
            Dictionary<string, List<GameObject>> lockdict = Game.game.lockdict;
            Dictionary<string, List<string>> unlockname = Game.game.unlockname;
            string pname = transform.parent.name;
            // Unlike a click, a deleted card gets no score change from AddOrDel and is deactivated
            // at once, without the tween.
            foreach (var item in gamedict)
            {
                if (item.Key == pname)
                {
                    foreach (var t in item.Value)
                    {
                        if (name == t.name)
                        {
                            isDes = true;
                            AddKey(name);
                            t.SetActive(false);
                            OpenLockName(unlockname);
                        }
                    }
                }
            }
            BegUnlock_Delete(lockdict, unlockname);
            // The win check runs right away here, because no tween is pending.
            if (Game.game.IfWin())
            {
                LevelManager.instance.Win();
            }
            return;
        }
        transform.position = originPosition;
        isDrag = false;
    }

    /// <summary>
    /// Reads the first letter of number. 'A' adds the first digit run to the score slider and 'D'
    /// subtracts it, so "A12" gives +12 and "D5x3" gives -5. 'M', 'X' and 'N' set Game.game.fen to
    /// 10, 20 and 1 and tween the scrollbar to 0.5, 1.0 and 0 over 0.22s. Any other letter grants
    /// prop type 1, 2 or 3 through SDKManager, because integer Random.Range excludes its upper
    /// bound. An empty string, or 'A' or 'D' with no digits, throws.
    /// </summary>
    public void AddOrDel(string number) 
    {
        if (number[0] == 'A')
        {
            int num = int.Parse(Regex.Match(number, @"[0-9]+").Value);
            MainUI.m_ui.ChangeSlider(num);
        }
        else if (number[0] == 'D')
        {
            int num = -int.Parse(Regex.Match(number, @"[0-9]+").Value);
            MainUI.m_ui.ChangeSlider(num);
        }
        else if (number[0] == 'M') 
        {
            Scrollbar scrollbar = MainUI.m_ui.slider.GetComponent<Scrollbar>();
            MainUI.m_ui.ChangeSliderTex(10);
            DOTween.To(() => scrollbar.value, x => scrollbar.value = x, 10 * 1.0f / 20, 0.22f);
            Game.game.fen = 10;
        }
        else if (number[0] == 'X')
        {
            Scrollbar scrollbar = MainUI.m_ui.slider.GetComponent<Scrollbar>();
            MainUI.m_ui.ChangeSliderTex(20);
            DOTween.To(() => scrollbar.value, x => scrollbar.value = x, 20 * 1.0f / 20, 0.22f);
            Game.game.fen = 20;
        }
        
        else if (number[0] == 'N')
        {
            Scrollbar scrollbar = MainUI.m_ui.slider.GetComponent<Scrollbar>();
            MainUI.m_ui.ChangeSliderTex(1);
            DOTween.To(() => scrollbar.value, x => scrollbar.value = x, 0f, 0.22f);
            Game.game.fen = 1;
        }
        else 
        {
            int type = UnityEngine.Random.Range(1, 4);
            SDKManager.instance.obtainProp(type);
        }
    }
    /// <summary>
    /// Shows the hint hand just below and to the right of this card and starts its move toward the
    /// staging slot when isStaging is true, or toward the delete slot otherwise.
    /// </summary>
    public void Hand1(GameObject hand1,bool isStaging) 
    {
        hand1.transform.position = transform.position + new Vector3(0.8f, -0.85f, -1);
        hand1.SetActive(true);
        StartCoroutine(Hand1Move(hand1,isStaging));
    }

    /// <summary>
    /// After 0.3s, a 0.5s move to the target plays "hand1". A second 0.3s tween to the same point
    /// then holds the hand there while "hand2" plays. During both tweens, the hand hides once this
    /// card is inactive and has been touched. At the end, Hand1 restarts the hint while the card is
    /// still active and untouched; otherwise the hand hides.
    /// </summary>
    public IEnumerator Hand1Move(GameObject hand1, bool isStaging) 
    {
        yield return new WaitForSeconds(0.3f);
        if (isStaging)
        {
            Tween hand11 = hand1.transform.DOMove(MainUI.m_ui.Staging.transform.position + new Vector3(0.2f, -0.85f, -1), 0.5f).OnPlay(()=> 
            {
                hand1.GetComponent<Animator>().Play("hand1");
            }).OnUpdate(()=> 
            {
                if (!gameObject.activeInHierarchy && isHandClik)
                {
                    hand1.SetActive(false);
                }
            });
            Tween hand12 = hand1.transform.DOMove(MainUI.m_ui.Staging.transform.position + new Vector3(0.2f, -0.85f, -1), 0.3f).OnPlay(() =>
            {
                hand1.GetComponent<Animator>().Play("hand2");
            }).OnUpdate(() =>
            {
                if (!gameObject.activeInHierarchy && isHandClik)
                {
                    hand1.SetActive(false);
                }
            });
            DOTween.Sequence().Append(hand11).Append(hand12).AppendCallback(()=> 
            {
                hand1.GetComponent<Animator>().Play("hand1");
                if (gameObject.activeInHierarchy && !isHandClik)
                {
                    Hand1(hand1,isStaging);
                }
                else
                {
                    hand1.SetActive(false);
                }

            });
        }
        else
        {
            Tween hand11 = hand1.transform.DOMove(MainUI.m_ui.Delete.transform.position + new Vector3(0.8f, -0.85f, -1), 0.5f).OnPlay(() =>
            {
                hand1.GetComponent<Animator>().Play("hand1");
            }).OnUpdate(() =>
            {
                if (!gameObject.activeInHierarchy && isHandClik)
                {
                    hand1.SetActive(false);
                }
            });
            Tween hand12 = hand1.transform.DOMove(MainUI.m_ui.Delete.transform.position + new Vector3(0.8f, -0.85f, -1), 0.3f).OnPlay(() =>
            {
                hand1.GetComponent<Animator>().Play("hand2");
            }).OnUpdate(() =>
            {
                if (!gameObject.activeInHierarchy && isHandClik)
                {
                    hand1.SetActive(false);
                }
            });
            DOTween.Sequence().Append(hand11).Append(hand12).AppendCallback(() =>
            {
                hand1.GetComponent<Animator>().Play("hand1");
                if (gameObject.activeInHierarchy && !isHandClik)
                {
                    Hand1(hand1, isStaging);
                }
                else
                {
                    hand1.SetActive(false);
                }
            });
        }

    }

    /// <summary>
    /// Places the second hint hand under Btn_max and shows min_no when isBig is true, or under
    /// Btn_min and shows max_no otherwise. Nothing here hides them again.
    /// </summary>
    public void Hand2(GameObject hand2, bool isBig) 
    {
        if (isBig)
        {
            hand2.transform.position = MainUI.m_ui.Btn_max.transform.position + new Vector3(0.2f, -1f, 0);
            hand2.SetActive(true);
            MainUI.m_ui.min_no.SetActive(true);
        }
        else 
        {
            hand2.transform.position = MainUI.m_ui.Btn_min.transform.position + new Vector3(0.7f, -1f, 0);
            hand2.SetActive(true);
            MainUI.m_ui.max_no.SetActive(true);
        }
    }
}
