using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Loads the levels and holds one level's state: its cards by group, the cards still face down,
/// the keys held, the score and the power-ups.
/// </summary>
public class Game : MonoBehaviour {
	public static Game game;
	public Sprite[] sprites=new Sprite[5];
	public GameObject[] bykeyobj=new GameObject[2];
	public GameObject[] effects=new GameObject[3];
	public GameObject[] levels;
	[NonSerialized]
	public int fen=10;
	[NonSerialized]
	public bool isFail;
	[NonSerialized]
	public bool isWin;
	[NonSerialized]
	public int[] daoju=new int[3];
	[NonSerialized]
	public int[] bykey=new int[2];
	[NonSerialized]
	public Dictionary<string, List<GameObject>> gamedict=new Dictionary<string, List<GameObject>>();
	[NonSerialized]
	public Dictionary<string, List<GameObject>> lockdict=new Dictionary<string, List<GameObject>>();
	[NonSerialized]
	public Dictionary<string, List<string>> unlockname=new Dictionary<string, List<string>>();
	[NonSerialized]
	public List<GameObject> turntimeobj=new List<GameObject>();
	[NonSerialized]
	public GameObject Stagingobj;
	private GameObject level;

	void Awake() {
		game = this;
		daoju[0]=PlayerPrefs.GetInt("min");
		daoju[1]=PlayerPrefs.GetInt("max");
		daoju[2]=PlayerPrefs.GetInt("del");
	}

	void Start() {
		ReLoad();
		SDKManager.instance.unityLoadead();
	}

	/// <summary>
	/// Replaces the level object with a new copy of the current level's prefab and starts its state
	/// afresh. A card starts face down when its name, without the key suffix, still holds '_' (it
	/// needs other cards first) or when it is key-locked.
	/// </summary>
	public void ReLoad() {
		if(level) {
			Destroy(level);
		}
		level=Instantiate(levels[LevelManager.instance.Level % levels.Length]);
		level.SetActive(true);
		gamedict.Clear();
		lockdict.Clear();
		unlockname.Clear();
		turntimeobj.Clear();
		bykey=new int[2];
		Stagingobj=null;
		MainUI.m_ui.bykeypos_queue.Clear();
		fen=10;
		isFail=false;
		isWin=false;
		foreach (GameObject key in bykeyobj) {
			key.SetActive(false);
		}
		foreach (Transform group in level.transform) {
			gamedict[group.name]=new List<GameObject>();
			lockdict[group.name]=new List<GameObject>();
			foreach (Transform card in group) {
				gamedict[group.name].Add(card.gameObject);
				UnLock unLock=card.GetComponent<UnLock>();
				if(Regex.Replace(card.name, "-(l|u)(y|b)", "").Contains('_')||unLock.IfLock_by(card.name)) {
					lockdict[group.name].Add(card.gameObject);
					unLock.isDes=true;
				}
			}
		}
		MainUI.m_ui.textLevel.text=(LevelManager.instance.Level+1).ToString();
	}

	public bool IfWin() {
		foreach (List<GameObject> cards in gamedict.Values) {
			foreach (GameObject card in cards) {
				if(card.activeSelf) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The idle hint: shows the hand on the first card that can be tapped now.
	/// </summary>
	public void Point(GameObject hand) {
		foreach (List<GameObject> cards in gamedict.Values) {
			foreach (GameObject card in cards) {
				UnLock unLock=card.GetComponent<UnLock>();
				if(card.activeSelf&&!unLock.isDes&&unLock.CanUnLock_by(card.name)) {
					hand.transform.position=card.transform.position;
					hand.SetActive(true);
					return;
				}
			}
		}
	}

	public void PlayEffect(int i) {
		effects[i].SetActive(false);
		effects[i].SetActive(true);
	}
}
