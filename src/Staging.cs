/*
 * A card that flies away when clicked and then unlocks other cards. A click matches this card by
 * name in Game.gamedict under its parent's name and tweens it to characterPos. When the tween
 * finishes, the card is hidden, BegUnlock runs and a win is checked. BegUnlock walks
 * Game.lockdict: cards it releases get a key object flown onto them, and UnLockWait flips them and
 * takes them out of lockdict. Each flip also queues the card in Game.turntimeobj; a delayed
 * SureClik later clears its isDes flag, oldest first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Linq;
using System.Text.RegularExpressions;

public class Staging : UnLock
{
    public override void OnPointerClick(PointerEventData eventData)
    {
        Dictionary<string, List<GameObject>> gamedict = Game.game.gamedict;
        Dictionary<string, List<GameObject>> lockdict = Game.game.lockdict;
        Dictionary<string, List<string>> unlockname = Game.game.unlockname;
        string letter = transform.parent.name;
        foreach (var item in gamedict)
        {
            // Only the list keyed by the parent's name is searched; each entry sharing this
            // object's name starts its own tween.
            if (item.Key == letter)
            {
                foreach (var item2 in item.Value)
                {
                    if (name == item2.name)
                    {
                        isDes = true;
                        AddOrDel(number);

                        AddKey(name);

                        // Everything after the 0.22-second flight runs in the callback, so
                        // unlocking and the win check see the card already removed.
                        transform.DOMove(characterPos, 0.22f).OnComplete(() =>
                        {
                            AudioManager.audioManager.Play(4);
                            item2.SetActive(false);
                            // Sorting order goes back to 0 once the card has landed.
                            Array.ForEach(renderers, t => t.sortingOrder = 0);
                            Game.game.PlayEffect(0);
                            BegUnlock(lockdict, unlockname);
                            if (Game.game.IfWin())
                            {
                                LevelManager.instance.Win();
                            }

                        });
                        // Cleared at once, before the tween ends, not inside the callback.
                        Game.game.Stagingobj = null;

                    }
                }
            }
        }

    }
    /// <summary>
    /// First pass: for each unlockname key with a non-empty lockdict list, cards whose required
    /// names match and pass UnLock_by either get a key flight or flip at once. Second pass: any
    /// locked card whose stripped name has no underscore and passes UnLock_by gets a key flight. If
    /// neither pass spent a key and this card passes IfUnlock_by, a key flies to a screen slot
    /// instead.
    /// </summary>
    protected void BegUnlock(Dictionary<string, List<GameObject>> lockdict, Dictionary<string, List<string>> unlockname)
    {
        bool ifunlock = false;
        foreach (KeyValuePair<string, List<string>> item in unlockname)
        {


            if (lockdict.ContainsKey(item.Key) && lockdict[item.Key].Count != 0)
            {
                for (int i = 0; i < lockdict[item.Key].Count; i++)
                {
                    GameObject obj, card = lockdict[item.Key][i];
                    // Strips a lock suffix: "-l" or "-u" followed by "y" or "b"; for example
                    // "A_3-ly" becomes "A_3".
                    string keyname = Regex.Replace(card.name, "-(l|u)(y|b)", "");
                    string[] unlockarr = UnLockName(keyname);
                    if (ComparName(item.Value, unlockarr) && UnLock_by(card.name))
                    {
                        AudioManager.audioManager.Play(1);
                        if (IfLock_by(card.name))
                        {
                            ifunlock = true;
                            obj = Game.game.bykeyobj[0];
                            if (Ifb(card.name))
                            {
                                obj = Game.game.bykeyobj[0];
                            }
                            else
                            {
                                obj = Game.game.bykeyobj[1];

                            }
                            obj.SetActive(true);
                            obj.transform.DOMove(card.transform.position, 0.5f).OnComplete(()
                                =>
                            {
                                obj.SetActive(false);
                                UnLockWait(card, lockdict);

                            });
                            // The key is spent, so the card leaves lockdict now and no later
                            // pass spends another key on it during the flight.
                            lockdict[item.Key].RemoveAt(i--);
                        }
                        else
                        {
                            // A card released without a key flips right away and is queued for
                            // SureClik half a second later.
                            Animator anim = card.transform.GetChild(0).GetComponent<Animator>();
                            Game.game.turntimeobj.Add(card);
                            Invoke("SureClik", 0.5f);
                            anim.CrossFade("cards", 0.1f, 0, 0f, 0.1f);
                        }
                    }
                    else
                    {
                        // A card that was not released but whose name contains X, M or N is
                        // dropped from lockdict without unlocking; i-- keeps the index on the next
                        // card.
                        if (Regex.IsMatch(card.name, "(X|M|N)"))
                        {
                            lockdict[item.Key].RemoveAt(i--);
                        }
                    }
                }
            }
        }
        foreach (KeyValuePair<string, List<GameObject>> item in lockdict)
        {
            // Iterates a copy because the loop removes cards from item.Value.
            foreach (var card in item.Value.ToList())
            {
                GameObject obj;
                string keyname = Regex.Replace(card.name, "-(l|u)(y|b)", "");
                if (keyname.Contains('_') == false && UnLock_by(card.name))
                {
                    ifunlock = true;
                    obj = Game.game.bykeyobj[0];
                    if (Ifb(card.name))
                    {
                        obj = Game.game.bykeyobj[0];
                    }
                    else
                    {
                        obj = Game.game.bykeyobj[1];

                    }
                    obj.SetActive(true);
                    obj.transform.DOMove(card.transform.position, 0.5f).OnComplete(()
                        =>
                    {
                        obj.SetActive(false);
                        UnLockWait(card, lockdict);

                    });
                    item.Value.Remove(card);
                }
            }
        }
        if (!ifunlock && IfUnlock_by(name))
        {
            GameObject obj2 = Game.game.bykeyobj[0];
            Vector3 endpos = MainUI.m_ui.bykeypos[0].transform.position;
            if (Ifb(name))
            {
                obj2 = Game.game.bykeyobj[0];
            }
            else
            {
                obj2 = Game.game.bykeyobj[1];

            }
            // An empty queue sends the key to slot 0 and any queued key sends it to slot 1; each
            // flight enqueues one entry, and UnLockWait dequeues one.
            if (MainUI.m_ui.bykeypos_queue.Count == 0)
            {
                endpos = MainUI.m_ui.bykeypos[0].transform.position;
                MainUI.m_ui.bykeypos_queue.Enqueue(1);
            }
            else
            {
                endpos = MainUI.m_ui.bykeypos[1].transform.position;
                MainUI.m_ui.bykeypos_queue.Enqueue(1);
            }


            obj2.SetActive(true);
            //屏幕位置到世界位置
            Vector3 screenv3 = Camera.main.WorldToScreenPoint(endpos);
            // Rebuilds the target in world space at this card's screen depth, so the key moves at
            // the card's distance from the camera.
            Vector3 endpos2 = Camera.main.ScreenToWorldPoint(new Vector3(screenv3.x, screenv3.y, Camera.main.WorldToScreenPoint(transform.position).z));
            obj2.transform.DOMove(endpos2, 0.22f);
        }
    }
    /// <summary>
    /// Each Invoke pairs with one Add to turntimeobj, so every call releases the oldest flipped
    /// card by clearing its isDes.
    /// </summary>
    private void SureClik()
    {
        if (Game.game.turntimeobj.Count < 0)
        {
            CancelInvoke("SureClik");
            return;
        }

        Game.game.turntimeobj[0].GetComponent<UnLock>().isDes = false;
        Game.game.turntimeobj.RemoveAt(0);
    }
    public void UnLockWait(GameObject card, Dictionary<string, List<GameObject>> lockdict)
    {
        // Removing the suffix stops the regex checks from treating the card as locked again.
        card.name = Regex.Replace(card.name, "-(l|u)(y|b)", "");
        card.transform.GetChild(0).GetComponent<Animator>().CrossFade("cards", 0.1f, 0, 0f, 0.1f);
        Game.game.turntimeobj.Add(card);
        Invoke("SureClik", 0.5f);

        // Removes the card from every list; lists that no longer hold it are left unchanged.
        foreach (KeyValuePair<string, List<GameObject>> item in lockdict)
        {
            item.Value.Remove(card);
        }
        if (MainUI.m_ui.bykeypos_queue.Count >= 1)
        {
            MainUI.m_ui.bykeypos_queue.Dequeue();
        }
    }

    /// <summary>
    /// Empty overrides, so dragging does nothing for this card.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData)
    {
    }
    public override void OnDrag(PointerEventData eventData)
    {
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
    }

}
