using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the level number (0-based) and raises the level's events, which MainUI listens to.
/// </summary>
public class LevelManager : MonoBehaviour {
	public static LevelManager instance;
	public event Action onRestar;
	public event Action onRevive;
	public event Action onFail;
	public event Action onWin;
	public event Action onNext;
	public event Action onHong;
	public int Level { get; private set; }

	void Awake() {
		instance = this;
	}

	public void SetLevel(int level) {
		Level=level;
	}

	public void Win() {
		onWin?.Invoke();
	}

	public void Fail() {
		onFail?.Invoke();
	}

	public void openRedPacket() {
		onHong?.Invoke();
	}

	public void restart() {
		Game.game.ReLoad();
		onRestar?.Invoke();
	}

	/// <summary>
	/// The same level goes on from the centre of the gauge.
	/// </summary>
	public void revive() {
		Game.game.fen=10;
		Game.game.isFail=false;
		onRevive?.Invoke();
	}

	public void NextLevel() {
		Level++;
		Game.game.ReLoad();
		onNext?.Invoke();
	}

	public void Max() {
		Game.game.daoju[1]--;
		PlayerPrefs.SetInt("max",Game.game.daoju[1]);
		MainUI.m_ui.RefreshDaoju();
		SetGauge(20,1f);
	}

	public void Min() {
		Game.game.daoju[0]--;
		PlayerPrefs.SetInt("min",Game.game.daoju[0]);
		MainUI.m_ui.RefreshDaoju();
		SetGauge(1,0f);
	}

	/// <summary>
	/// Sets the gauge the way the 'X' and 'N' card codes do.
	/// </summary>
	private void SetGauge(int num,float value) {
		Scrollbar scrollbar=MainUI.m_ui.slider.GetComponent<Scrollbar>();
		MainUI.m_ui.ChangeSliderTex(num);
		DOTween.To(()=>scrollbar.value, x=>scrollbar.value=x, value, 0.22f);
		Game.game.fen=num;
	}
}
