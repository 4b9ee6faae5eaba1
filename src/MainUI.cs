/*
 * Runs the in-game UI around a weighing gauge, keeping a 1–20 readout, a scrollbar and a star and
 * character display in step. Awake finds scene objects by fixed paths and binds tap handlers, and
 * OnEnable subscribes to LevelManager events that open and close the win, fail, red-packet, item
 * and next-level panels held in Panel. Game logic moves the gauge through ChangeSlider. Button
 * handlers call LevelManager and SDKManager and save item counts in PlayerPrefs. Update drains the
 * red-packet meter and, after 5 idle seconds with no panel open, passes the hint hand to
 * Game.game.Point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainUI : MonoBehaviour {
	[NonSerialized]
	public GameObject Staging;
	[NonSerialized]
	public GameObject Delete;
	/// <summary>
	/// Set at the end of OnInitialized. The tap handlers read hint state through it, but only when
	/// tapped, after Awake has finished.
	/// </summary>
	public static MainUI m_ui;
	[NonSerialized]
	public GameObject slider;
	[NonSerialized]
	public GameObject[] Panel;
	[NonSerialized]
	public Text text;
	[NonSerialized]
	public Text textLevel;
	/// <summary>
	/// Found by the same path as textLevel, so both fields refer to one Text.
	/// </summary>
	[NonSerialized]
	public Text failTextLevel;
	[NonSerialized]
	public GameObject Btn_max;
	[NonSerialized]
	public GameObject Btn_min;
	[NonSerialized]
	public GameObject Btn_hongbao;
	[NonSerialized]
	public GameObject Btn_shouxia;
	[NonSerialized]
	public GameObject max_no;
	[NonSerialized]
	public GameObject min_no;
	[NonSerialized]
	public GameObject[]  bykeypos=new GameObject[2];
	[NonSerialized]
	public GameObject[] daoju=new GameObject[3];
	[NonSerialized]
	public GameObject[] daojuhui=new GameObject[3];
	[NonSerialized]
	public Queue<int> bykeypos_queue=new Queue<int>();
	[NonSerialized]
	public GameObject[] duibai=new GameObject[2];
	/// <summary>
	/// Red-packet meter, clamped to 0..10 by Update. Each tap below 9 adds 1.6, and a tap at 9 or
	/// more opens the packet.
	/// </summary>
	[NonSerialized]
	public float hongji;
	private GameObject[] star=new GameObject[3];
	[NonSerialized]
	public float handtime=0f;
	private Scrollbar hongSc;
	[NonSerialized]
	public GameObject character;
	[NonSerialized]
	public GameObject head;
	[NonSerialized]
	public GameObject hand;//提示
	[NonSerialized]
	public GameObject hand1;
	[NonSerialized]
	public GameObject hand2;
	public Sprite[] daojuimg=new Sprite[3];

	private GameObject canvas;
	/// <summary>
	/// Assigned in the Inspector rather than found by path. It is shown as panels open and hidden
	/// when the level resets.
	/// </summary>
	public GameObject back;
	[NonSerialized]
	public int daonum;
	/// <summary>
	/// Lookups and handler binding run here so that OnEnable and Start find every reference already
	/// set.
	/// </summary>
	void Awake() {
		OnInitialized();
	}

	void Start() {
		InitializedUI();
	}

	/// <summary>
	/// Paired with OnDisable, so disabling and re-enabling does not stack duplicate LevelManager
	/// handlers.
	/// </summary>
	void OnEnable() {
		AdEvent();
	}

	void OnDisable() {
		ClEvent();
	}


	/// <summary>
	/// Adds num to Game.game.fen and to the readout, and sets the bar to readout × 0.05. A total
	/// under 1 or over 20 fails the level. For example, readout 3 and num -5 give -2: the bar
	/// tweens to 0, the readout shows 0 and GoFail runs after 1.8 s.
	/// </summary>
	public void ChangeSlider(int num) {
		Scrollbar scr = slider.GetComponent<Scrollbar>();
		Game.game.fen += num;
		int readout = int.Parse(text.text);
		// The target is computed from the readout, not from a scroll value that an earlier tween
		// may still be moving; with readout 10 and num 2, t is 0.6 and the readout becomes 12.
		float t = (readout + num) * 0.05f;
		num += readout;
		// fen has already changed above, even when this move fails the level.
		if(num < 1||num>20) {
			if(num<1) {
				DOTween.To(()=>scr.value, x=>scr.value=x, 0f, 0.22f).OnComplete(()=>{
					ChangeSliderTex(0);
				});
				// Inside the fail panel, Tip1 is shown for the under-1 failure and Tip0 for the
				// over-20 one.
				Panel[1].transform.Find("Window/Tip/Tip0").gameObject.SetActive(false);
				Panel[1].transform.Find("Window/Tip/Tip1").gameObject.SetActive(true);
				Game.game.PlayEffect(1);

				character.GetComponent<Animator>().Play("lose_1");
                Game.game.isFail = true;
            	Invoke("GoFail",1.8f);
			} else {
				DOTween.To(()=>scr.value, x=>scr.value=x, 1f, 0.22f).OnComplete(()=>{
					ChangeSliderTex(num);
				});
				Panel[1].transform.Find("Window/Tip/Tip0").gameObject.SetActive(true);
				Panel[1].transform.Find("Window/Tip/Tip1").gameObject.SetActive(false);
				Game.game.PlayEffect(2);
				character.GetComponent<Animator>().Play("lose_20");
                Game.game.isFail = true;
				
            	Invoke("GoFail",2f);
			}
		} else{
			// The readout updates at once, so a second ChangeSlider call within the 0.22 s tween
			// parses the new value.
			ChangeSliderTex(num);
			DOTween.To(()=>scr.value, x=>scr.value=x, t, 0.22f);
		} 
	}

	/// <summary>
	/// Called by name through Invoke, so renaming it means the delayed calls no longer find it.
	/// </summary>
	private void GoFail(){
		LevelManager.instance.Fail();
	}

	/// <summary>
	/// Bands are symmetric about 9..12: 9–12 gives three stars, 5–8 and 13–16 give two, and up to 4
	/// or from 17 give one. The character sprite index steps 0, 1, 2, 3, 4 across the five bands,
	/// and duibai[1] shows only in the three-star band. For example, 14 takes the second branch and
	/// uses sprites[3].
	/// </summary>
	public void ShowStar(int num) {

		if(num <= 4||num >= 17) {
			star[0].SetActive(true);
			star[1].SetActive(false);
			star[2].SetActive(false);
			Image character_img=character.GetComponent<Image>();
			duibai[0].SetActive(true);
			duibai[1].SetActive(false);
			if(num <= 4) {
				character_img.sprite=Game.game.sprites[0];
				character_img.SetNativeSize();
			}else{
				character_img.sprite=Game.game.sprites[4];
				character_img.SetNativeSize();
			}
		} else if(num <= 8||num>=13) {
			star[1].SetActive(true);
			star[0].SetActive(false);
			star[2].SetActive(false);
			Image character_img=character.GetComponent<Image>();
			duibai[0].SetActive(true);
			duibai[1].SetActive(false);
			if(num<=8) {
				character_img.sprite=Game.game.sprites[1];
				character_img.SetNativeSize();
			}else{
				character_img.sprite=Game.game.sprites[3];
				character_img.SetNativeSize();
			}
		} else {
			star[1].SetActive(false);
			star[0].SetActive(false);
			star[2].SetActive(true);
			Image character_img=character.GetComponent<Image>();
			character_img.sprite=Game.game.sprites[2];
			character_img.SetNativeSize();
			duibai[0].SetActive(false);
			duibai[1].SetActive(true);
		}
	}

	/// <summary>
	/// Writes the readout, which ChangeSlider, DelayWin, OnUIJie and InitializedUI parse back, so
	/// it must stay an integer string.
	/// </summary>
	public void ChangeSliderTex(int num) {
		text.text = num.ToString();
		ShowStar(num);
	}


	/// <summary>
	/// Needs an EventTrigger already on com and logs an error otherwise. It adds callback to the
	/// first entry with the same event type, or to a new entry appended at the end, so it never
	/// creates a second entry for one type.
	/// </summary>
	public void AddEventTrigger(Component com,EventTriggerType type,UnityEngine.Events.UnityAction<BaseEventData> callback)
	{
		EventTrigger.Entry entry=new EventTrigger.Entry();
		EventTrigger trigger=com.GetComponent<EventTrigger>();
		if(trigger==null)
		{
			Debug.LogError("添加监听失败，该组件没有EventTrigger");
			return;
		}
		entry.eventID=type;
		foreach (var t in trigger.triggers)
		{
			if(t.eventID==type)
			{
				entry=t;
				break;
			}
		}
		entry.callback.AddListener(callback);	
		if(!trigger.triggers.Contains(entry))
			trigger.triggers.Add(entry);	
	}

	/// <summary>
	/// Works like AddEventTrigger but adds an EventTrigger component when com has none. Binding
	/// twice for one button and type puts two listeners on the same entry, so each press runs both.
	/// </summary>
	public void StrongAddEventTrigger(Component com,EventTriggerType type,UnityEngine.Events.UnityAction<BaseEventData> callback)
	{
		EventTrigger.Entry entry=new EventTrigger.Entry();
		EventTrigger trigger=com.GetComponent<EventTrigger>();
		if(trigger==null)
		{
			trigger=com.gameObject.AddComponent<EventTrigger>();
			entry.eventID=type;
			entry.callback.AddListener(callback);	
			trigger.triggers.Add(entry);	
		}
		else
		{
			entry.eventID=type;
			foreach (var t in trigger.triggers)
			{
				if(t.eventID==type)
				{
					entry=t;
					break;
				}
			}
			entry.callback.AddListener(callback);	
			if(!trigger.triggers.Contains(entry))
				trigger.triggers.Add(entry);		
		}
	}

	/// <summary>
	/// Handlers use PointerDown, so they fire on press. Targets are found by path or child index;
	/// on the fail panel, child 0 of child 1 restarts and child 1 of child 1 revives through
	/// SDKManager.
	/// </summary>
	private void AddAllCallBack()
	{
		//失败界面
		StrongAddEventTrigger(Panel[1].transform.GetChild(1).GetChild(0),EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
            Game.game.isFail=false;
            SDKManager.instance.restar();
		    AudioManager.audioManager.Play(0);
		});
		//失败界面
		StrongAddEventTrigger(Panel[1].transform.GetChild(1).GetChild(1),EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            Game.game.isFail=false;
            m_ui.handtime=0f;
            SDKManager.instance.revive();
		    AudioManager.audioManager.Play(0);
		});
		//通关界面
		StrongAddEventTrigger(Panel[0].transform.GetChild(0),EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
			OnUIJie();
			AudioManager.audioManager.Play(0);
		});
		//检查界面
		StrongAddEventTrigger(Btn_max.transform,EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			hand2.SetActive(false);
			min_no.SetActive(false);
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			// The tap always hides the hints and plays the sound, but the item action runs only
			// while at least one of that item is left.
			if(Game.game.daoju[1]>0){
				LevelManager.instance.Max();
			}
			
		});
		StrongAddEventTrigger(Btn_min.transform,EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			hand2.SetActive(false);
			max_no.SetActive(false);
			m_ui.hand.SetActive(false);
		    AudioManager.audioManager.Play(0);
			if(Game.game.daoju[0]>0){
				LevelManager.instance.Min();
			}
			
		});
		//红包界面
		StrongAddEventTrigger(Btn_hongbao.transform,EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			// Without decay, six taps reach 9.6, so the seventh opens the packet and resets the
			// meter and bar. Update drains 2.5 per second, so slower tapping may never reach 9.
			if(hongji>=9){
				SDKManager.instance.openRedPacket();
				this.hongji = 0;
				hongSc.size=0;		
				hongSc.value=0;
			}
			else{
			hongSc.size+=0.16f; 
			hongji+=1.6f;
			}		
		});
		//红包收下
		StrongAddEventTrigger(Btn_shouxia.transform,EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			SDKManager.instance.closeRedPacket();
		});
		//通关-过关界面
		StrongAddEventTrigger(Panel[4].transform.Find("btn_lingqu"),EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			LevelManager.instance.NextLevel();
		});
		//道具购买界面
		StrongAddEventTrigger(daoju[0].transform.Find("Btn_minadd"),EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			// Each add button raises its count by one, saves it, and redraws through RefreshDaoju,
			// which hides the add button once the count is above 0.
			Game.game.daoju[0]++;
			PlayerPrefs.SetInt("min",Game.game.daoju[0]);
			RefreshDaoju();
		});
		StrongAddEventTrigger(daoju[1].transform.Find("Btn_minadd"),EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			Game.game.daoju[1]++;
			PlayerPrefs.SetInt("max",Game.game.daoju[1]);
			RefreshDaoju();
		});
		StrongAddEventTrigger(daoju[2].transform.Find("Btn_minadd"),EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			Game.game.daoju[2]++;
			PlayerPrefs.SetInt("del",Game.game.daoju[2]);
			RefreshDaoju();
		});
		//获得道具
        StrongAddEventTrigger(Panel[3].transform.Find("btn_close"),EventTriggerType.PointerDown,(BaseEventData b)=>
        {
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			Panel[3].SetActive(false);
			
		});
		 StrongAddEventTrigger(Panel[3].transform.Find("btn_lingqu"),EventTriggerType.PointerDown,(BaseEventData b)=>
        {
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			Panel[3].SetActive(false);
			// The switch below keeps the PlayerPrefs key matched to the same index the item add
			// buttons use.
			Game.game.daoju[daonum]++;
			switch(daonum){
				case 0:PlayerPrefs.SetInt("min",Game.game.daoju[daonum]);break;
				case 1:PlayerPrefs.SetInt("max",Game.game.daoju[daonum]);break;
				case 2:PlayerPrefs.SetInt("del",Game.game.daoju[daonum]);break;
			}
			RefreshDaoju();
		});

        // Each star sub-panel of Panel[0] has a button at child 1 that moves on to the next-level
        // panel, like Panel[0]'s own child 0.
        GameObject star1 = Panel[0].transform.Find("1star").gameObject;
		StrongAddEventTrigger(star1.transform.GetChild(1),EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			OnUIJie();
		});

		GameObject star2 = Panel[0].transform.Find("2star").gameObject;
		StrongAddEventTrigger(star2.transform.GetChild(1),EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			OnUIJie();
		});

		GameObject star3 = Panel[0].transform.Find("3star").gameObject;
		StrongAddEventTrigger(star3.transform.GetChild(1),EventTriggerType.PointerDown,(BaseEventData b)=>
		{
			m_ui.hand.SetActive(false);
            m_ui.handtime=0f;
		    AudioManager.audioManager.Play(0);
			OnUIJie();
		});
	}

	/// <summary>
	/// The meter and its bar drain every frame, including during a win or a failure.
	/// </summary>
	void Update() {
		//红包
		hongji-=Time.deltaTime*2.5f;
		hongji=Mathf.Clamp(hongji,0,10);
		hongSc.size-=Time.deltaTime*0.25f;
		// The hint clock runs only while the level is neither failed nor won. handtime is clamped
		// to 5, so reaching 5 means five idle seconds since the last reset.
		if(!Game.game.isFail&&!Game.game.isWin){
			handtime+=Time.deltaTime;
			handtime = Mathf.Clamp(handtime,0,5);
			if(handtime>=5){
				bool over = true;
				// Panel holds every /Canvas child, including hand, hand1 and hand2, so a visible
				// hint counts as an open panel and also restarts the wait.
				foreach (var item in Panel)
                {
					if(item.activeInHierarchy){
						over=false;
						break;
					}
                }
				if(over){
					hand.SetActive(false);
					Game.game.Point(hand);
				handtime = 0;
				}else{
					handtime=0;
				}
				
			}

		}
	}



	/// <summary>
	/// Restart, revive and next level each return the gauge to its start value of 10, which is bar
	/// value 0.5 and the three-star character sprite.
	/// </summary>
	void WhenUIRestar() {
		back.SetActive(false);
		Panel[1].SetActive(false);
		ShowStar(10);
		slider.GetComponent<Scrollbar>().value = 0.5f;
		ChangeSliderTex(10);
		Image character_img=character.GetComponent<Image>();
		character_img.sprite=Game.game.sprites[2];
		character_img.SetNativeSize();
	}

	void WhenUIRevive() {
		back.SetActive(false);
		Panel[1].SetActive(false);
		ShowStar(10);
		slider.GetComponent<Scrollbar>().value = 0.5f;
		ChangeSliderTex(10);
		Image character_img=character.GetComponent<Image>();
		character_img.sprite=Game.game.sprites[2];
		character_img.SetNativeSize();
	}

	/// <summary>
	/// Also closes the red-packet, win and next-level panels before resetting the gauge.
	/// </summary>
	void WhenUIWinClose() {
		back.SetActive(false);
		closeRedPacket();
		Panel[0].SetActive(false);
		Panel[4].SetActive(false);
		ShowStar(10);
		slider.GetComponent<Scrollbar>().value = 0.5f;
		ChangeSliderTex(10);
		Image character_img=character.GetComponent<Image>();
		character_img.sprite=Game.game.sprites[2];
		character_img.SetNativeSize();
	}
	/// <summary>
	/// Hides only Panel[2] and leaves back as it is.
	/// </summary>
	public void closeRedPacket(){
		Panel[2].SetActive(false);
	}

	public void WhenUIHongShou() {
		back.SetActive(false);
		Panel[2].SetActive(false);
	}

	void WhenUIGetClose() {
		back.SetActive(false);
		Panel[3].SetActive(false);
	}

	void WhenUIGetShou() {
		back.SetActive(false);
		Panel[3].SetActive(false);
	}

	/// <summary>
	/// Level is shown one-based. failTextLevel is the main level Text, so it also receives this
	/// value.
	/// </summary>
	void OnUIFail() {
		back.SetActive(true);
		failTextLevel.text = (LevelManager.instance.Level+1).ToString();
		Panel[1].SetActive(true);
		Panel[1].transform.Find("Window/Level/Text_level").GetComponent<Text>().text=(LevelManager.instance.Level+1).ToString();
	}

	void OnUIWin() {
		// isWin is set at once to stop the idle hint; the win panel opens 0.5 s later.
		Game.game.isWin=true;
		Invoke("DelayWin",0.5f);
	}
	/// <summary>
	/// Invoked by name from OnUIWin. The readout at this moment sets the rating: 1, 2 or 3 stars by
	/// the same bands as ShowStar, which is reported to SDKManager and shown in the matching star
	/// sub-panel of Panel[0].
	/// </summary>
	private void DelayWin(){
		back.SetActive(true);
		Panel[0].SetActive(true);
		int gauge = Convert.ToInt32(text.text);
		if(gauge<=4||gauge>=17){

			SDKManager.instance.levelWon(1);
			Panel[0].transform.Find("1star").gameObject.SetActive(true);

		}else if(gauge<=8||gauge>=13){
			

			SDKManager.instance.levelWon(2);
			Panel[0].transform.Find("2star").gameObject.SetActive(true);
		}else{
			

			SDKManager.instance.levelWon(3);
			Panel[0].transform.Find("3star").gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Clears isWin, swaps Panel[0] for Panel[4], and sets the star animation and character sprite
	/// from the current readout. Afterwards all three star sub-panels are hidden, so the next win
	/// starts with none showing.
	/// </summary>
	void OnUIJie() {
		back.SetActive(true);

		Game.game.isWin=false;
		Animator st=Panel[4].transform.Find("star").GetComponent<Animator>();
		st.Play("holdstars",0);
		Panel[0].SetActive(false);
		Panel[4].SetActive(true);
		int gauge = Convert.ToInt32(text.text);
		Panel[4].transform.Find("Text_level").GetComponent<Text>().text=(LevelManager.instance.Level + 1).ToString();
		Image charecter=Panel[4].transform.Find("charecter").GetComponent<Image>();
		if(gauge<=4||gauge>=17){
			st.Play("1stars",0);
			if(gauge<=4){
				charecter.sprite=Game.game.sprites[0];
				charecter.SetNativeSize();
			}else{
				charecter.sprite=Game.game.sprites[4];
				charecter.SetNativeSize();
			}
		}else if(gauge<=8||gauge>=13){
			st.Play("2stars",0);
			if(gauge<=8){
				charecter.sprite=Game.game.sprites[1];
				charecter.SetNativeSize();
			}else{
				charecter.sprite=Game.game.sprites[3];
				charecter.SetNativeSize();
			}
		}else{
			st.Play("3stars",0);
			charecter.sprite=Game.game.sprites[2];
			charecter.SetNativeSize();
		}
		for(int i = 1; i<=3; i++) {
			Panel[0].transform.Find(string.Format("{0}star", i)).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Opens the item reward panel. The item that btn_lingqu grants comes from daonum.
	/// </summary>
	public void OnUiGet(int type) {
		back.SetActive(true);
		Panel[3].SetActive(true);
	}

	void OnUIHong() {
		back.SetActive(true);
		Panel[2].SetActive(true);
	}

	

	/// <summary>
	/// onRevive, onRestar and onNext each get two handlers: one resets the UI and AniRes resets the
	/// character animation. ClEvent must remove exactly the same set.
	/// </summary>
	void AdEvent() {
		LevelManager.instance.onRestar += WhenUIRestar;
		LevelManager.instance.onRevive += WhenUIRevive;
		LevelManager.instance.onFail += OnUIFail;
		LevelManager.instance.onWin += OnUIWin;
		LevelManager.instance.onNext += WhenUIWinClose;
		LevelManager.instance.onHong += OnUIHong;
        LevelManager.instance.onRevive += AniRes;
        LevelManager.instance.onRestar += AniRes;
        LevelManager.instance.onNext += AniRes;
		
	}
    /// <summary>
    /// Returns the character from lose_1 or lose_20 to the reSet state.
    /// </summary>
    private void AniRes(){
        character.GetComponent<Animator>().Play("reSet");
    }

	void ClEvent() {
		LevelManager.instance.onRestar -= WhenUIRestar;
		LevelManager.instance.onRevive -= WhenUIRevive;
		LevelManager.instance.onFail -= OnUIFail;
		LevelManager.instance.onWin -= OnUIWin;
		LevelManager.instance.onNext -= WhenUIWinClose;
		LevelManager.instance.onHong -= OnUIHong;
        LevelManager.instance.onRevive -= AniRes;
        LevelManager.instance.onRestar -= AniRes;
        LevelManager.instance.onNext -= AniRes;
	}

	/// <summary>
	/// Each lookup uses a fixed path or child index, so renaming or reordering scene objects shows
	/// up as a null reference here.
	/// </summary>
	void OnInitialized() {
		character = transform.Find("Panel_Main/charecter").gameObject;
		canvas = transform.Find("/Canvas").gameObject;
		Panel = new GameObject[canvas.transform.childCount];
		int i=0;
		foreach (Transform item in canvas.transform)
		{
			Panel[i++]=item.gameObject;
		}
		this.Staging = transform.Find("Panel_Main/Staging").gameObject;
		Delete = transform.Find("Panel_Main/Delete").gameObject;
		slider = transform.Find("Panel_Main/weighing").gameObject;
		Btn_max = transform.Find("Panel_Main/Btn_max").gameObject;
		Btn_min = transform.Find("Panel_Main/Btn_min").gameObject;
		max_no = transform.Find("Panel_Main/Btn_max_no").gameObject;
		min_no = transform.Find("Panel_Main/Btn_min_no").gameObject;
		textLevel = transform.Find("Panel_Main/Level/Text_level").GetComponent<Text>();
		failTextLevel=transform.Find("Panel_Main/Level/Text_level").GetComponent<Text>();
		Btn_hongbao = transform.Find("Panel_Main/hongbao/Btn_hongbao").gameObject;
		// Reached by index under the third /Canvas child, which is Panel[2].
		Btn_shouxia = canvas.transform.GetChild(2).GetChild(0).GetChild(0).gameObject;
		for(int j = 0; j < star.Length; j++) {
			star[j] = slider.transform.Find(string.Format("Sliding Area/Handle/{0}", j+1)).gameObject;
		}
		text = slider.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>();
		// The readout starts at 10, which matches the half-full bar.
		text.text = 10.ToString();
		hongSc=Btn_hongbao.transform.Find("/GameUI/Panel_Main/hongbao/Scrollbar").GetComponent<Scrollbar>();


		for(int j=0;j<bykeypos.Length;j++){
			bykeypos[j]=transform.Find(string.Format("Panel_Main/key{0}", j)).gameObject;
		}
		daoju[0]=transform.Find("Panel_Main/Btn_min").gameObject;
		daoju[1]=transform.Find("Panel_Main/Btn_max").gameObject;
		daoju[2]=transform.Find("Panel_Main/Delete").gameObject;
		daojuhui[0]=transform.Find("Panel_Main/Btn_min/hui").gameObject;
		daojuhui[1]=transform.Find("Panel_Main/Btn_max/hui").gameObject;
		daojuhui[2]=transform.Find("Panel_Main/Delete/hui").gameObject;
		duibai[0]=transform.Find("Panel_Main/duibai0").gameObject;
		duibai[1]=transform.Find("Panel_Main/duibai1").gameObject;
		head=transform.Find("Panel_Main/Head_bg/Image/head").gameObject;
		hand=transform.Find("/Canvas").Find("hand").gameObject;
		hand1=transform.Find("/Canvas").Find("hand1").gameObject;
		hand2=transform.Find("/Canvas").Find("hand2").gameObject;
		back.SetActive(false);

		// Handlers are bound before m_ui is set, but they read m_ui only when tapped.
		AddAllCallBack();
		hongSc.size=0;		
		hongSc.value=0;
		m_ui = this;
	}
	void InitializedUI() {
		RefreshDaoju();
		textLevel.text = (LevelManager.instance.Level+1).ToString();
		int gauge = Convert.ToInt32(text.text);
		// The first two tests already cover the last two, so duibai[0] shows whenever the readout
		// is outside 9..12.
		if(gauge<=8||gauge>=13||gauge<=4||gauge>=17) {
			duibai[0].SetActive(true);
			duibai[1].SetActive(false);
		} else{
			duibai[0].SetActive(false);
			duibai[1].SetActive(true);
		}
	}
	/// <summary>
	/// With a count above 0, it shows the number badge and hides the add button and the hui
	/// overlay. At 0 it does the reverse, so the add button is reachable only once the item is used
	/// up. It reads Game.game.daoju at indices 0 to 2.
	/// </summary>
	public void RefreshDaoju(){
		for(int i=0;i<daoju.Length;i++){
			if(Game.game.daoju[i]>0){
						daoju[i].transform.Find("bg_Num").gameObject.SetActive(true);
						daoju[i].transform.Find("Text_MaxNum").gameObject.SetActive(true);
						daoju[i].transform.Find("Text_MaxNum").gameObject.GetComponent<Text>().text=Game.game.daoju[i].ToString();
						daoju[i].transform.Find("Btn_minadd").gameObject.SetActive(false);
						daojuhui[i].SetActive(false);
					}else{
						daoju[i].transform.Find("bg_Num").gameObject.SetActive(false);
						daoju[i].transform.Find("Text_MaxNum").gameObject.SetActive(false);
						daoju[i].transform.Find("Text_MaxNum").gameObject.GetComponent<Text>().text=Game.game.daoju[i].ToString();
						daoju[i].transform.Find("Btn_minadd").gameObject.SetActive(true);
						daojuhui[i].SetActive(true);
					}
		}
	}
}
