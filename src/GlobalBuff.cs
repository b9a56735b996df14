/*
 * Defines a timed global buff, its serialisable save record, and a boost that raises income by 10%
 * for every racing car. The base buff's m_DoBuffEffect counts Survive down by each tick's delta
 * and marks the buff Dead at zero or below. GetSaveData and RecoverFromSaveData copy that state to
 * and from BuffSaveData. The boost tags a car when it starts racing, so its income ratio is
 * multiplied only once. It undoes the change when the car stops racing or the buff finishes, and
 * its Simulate methods set ratios directly instead of multiplying.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// A field-for-field copy of a buff's state; GetSaveData fills typeName with the concrete class's
/// short name.
/// </summary>
[Serializable]
public class BuffSaveData
{
	public bool dead = false;
	public string typeName = null;
	public string name = "Buff";
	public float survive = 1;
	public bool enable = true;
}

public class GlobalBuffComponent
{

	public bool Dead = false;
	public Action OnBuffStart = null;
	public Action OnBuffEffect = null;
	public Action OnBuffFinish = null;
	public Action OnBuffRemoved = null;
	public string Name = "Buff";
	public float Survive = 1;
	public bool Enable = true;
 
	public virtual void m_OnBuffStart(){
		if (OnBuffStart != null)
			OnBuffStart();
	}

	/// <summary>
	/// Does nothing once Dead; otherwise it fires the callback before spending deltaTime, so the
	/// tick that reaches zero still runs its effect.
	/// </summary>
	public virtual void m_DoBuffEffect(float deltaTime){
		if (Dead) {
			return;
		}
		if (OnBuffEffect != null)
			OnBuffEffect();

		verifySurvive(deltaTime);
	}

	/// <summary>
	/// Example: Survive 1 with ticks of 0.4 goes 0.6, 0.2, -0.2, so Dead is set on the third tick;
	/// reaching exactly zero also counts.
	/// </summary>
	protected void verifySurvive(float deltaTime){
		Survive -= deltaTime;
		if (Survive <= 0) {
			Dead = true;
		}
	}

	public virtual void m_OnBuffFinish(){
		if (OnBuffFinish != null)
			OnBuffFinish();
	}

	public virtual void m_OnBuffRemoved () {
		if (OnBuffRemoved != null)
			OnBuffRemoved();
	}

	public virtual float GetSurvive() {
		return Survive;
	}

	public virtual void SimulateOnBuff ()
	{
	}

	public virtual void SimulateFinishBuff ()
	{ 
	}

	public BuffSaveData GetSaveData () {
		BuffSaveData data = new BuffSaveData ();
		data.name = Name;
		data.survive = Survive;
		data.enable = Enable;
		data.dead = Dead;
		data.typeName = GetType ().Name;
		return data;
	}

	/// <summary>
	/// Only the fields of the existing instance are restored; typeName is not read here.
	/// </summary>
	public void RecoverFromSaveData (BuffSaveData data) {
		this.Name = data.name;
		this.Survive = data.survive;
		this.Enable = data.enable;
		this.Dead = data.dead;
	}
}

public class GlobalMaxCullOnTraceBuff : GlobalBuffComponent {
	GameObject _traceEffGo = null;
	GameObject _buffEffectGo = null;

	public GlobalMaxCullOnTraceBuff () : base() {
		this.Name = "GlobalMaxCullOnTraceBuff";
	}
	/// <summary>
	/// The null checks stop a repeated start from spawning duplicate effects; the PlayEffect
	/// callbacks fill the two handles.
	/// </summary>
	public override void m_OnBuffStart () {
		base.m_OnBuffStart();
		if (!_buffEffectGo) {
			Main.Instance.PlayEffect("Effect/buff/buff", (GameObject prefab) => { _buffEffectGo = prefab; });
		}
		if (!_traceEffGo) {
			Main.Instance.PlayEffect ("Effect/buff2/buff2", (GameObject prefab) => { _traceEffGo = prefab;});
		} 
	} 

	/// <summary>
	/// Skips the base Dead check and countdown, so this buff never expires by time, which matches
	/// GetSurvive returning float.MaxValue.
	/// </summary>
	public override void m_DoBuffEffect (float deltaTime) {
		if (OnBuffEffect != null)
			OnBuffEffect();
		foreach (Car car in Main.Instance.GamePlayer.CarMgr.AllCars) {
			if (car == null)
				continue;
			// The tag limits the 1.1 multiply to once per racing spell, where it would otherwise
			// compound every tick; e.g. ratio 2 becomes 2.2 on racing and returns to 2 on
			// stopping.
			if (car.CarState == eCarState.Racing) {
				if (!car.VerifyGlobalBuffTag("GlobalMaxCullOnTraceBuff")) {
					car.AddGlobalBuffTag("GlobalMaxCullOnTraceBuff");
					car.MoneyRatio *= 1.1f;
					Main.Instance.GamingUIView.RefreshMoneyBar(Main.Instance.GamePlayer.GetCurMoneyPerSec());
				}
			} else {
				if (car.VerifyGlobalBuffTag("GlobalMaxCullOnTraceBuff")) {
					car.RemoveGlobalBuffTag("GlobalMaxCullOnTraceBuff");
					car.MoneyRatio /= 1.1f;
				}
			}
		}
		// Raised every tick, whether or not any ratio changed.
		Main.Instance.GamePlayer.OnCarSpeedChange.Invoke();
	}
	
	public override void m_OnBuffFinish () {
		base.m_OnBuffFinish();
		foreach (Car car in Main.Instance.GamePlayer.CarMgr.AllCars) {
			if (car == null)
				continue;
			if (car.VerifyGlobalBuffTag("GlobalMaxCullOnTraceBuff")) {
				car.RemoveGlobalBuffTag("GlobalMaxCullOnTraceBuff");
				car.MoneyRatio /= 1.1f;
			}
		}

		// Turns off emission on the "partic 2" child so live particles can finish, then destroys
		// the effect after 5 seconds.
		if (_buffEffectGo) {
			ParticleSystem.EmissionModule module = _buffEffectGo.transform.Find("partic 2").GetComponent<ParticleSystem>().emission;
			module.enabled = false;
	
			GameObject.Destroy(_buffEffectGo, 5);
			_buffEffectGo = null;
		}

		if (_traceEffGo) {
			GameObject.Destroy(_traceEffGo);
			_traceEffGo = null;
		}
	}
	public override float GetSurvive() {
		return float.MaxValue;
	}
	/// <summary>
	/// Sets ratios to an absolute 1.1 or 1 instead of multiplying, replacing any other factor; it
	/// does not refresh the money bar or raise the speed event.
	/// </summary>
	public override void SimulateOnBuff () {
		base.SimulateOnBuff();

		foreach (Car car in Main.Instance.GamePlayer.CarMgr.AllCars) {
			if (car == null)
				continue;
			if (car.CarState == eCarState.Racing) {
				if (!car.VerifyGlobalBuffTag("GlobalMaxCullOnTraceBuff")) {
					car.AddGlobalBuffTag("GlobalMaxCullOnTraceBuff");
					car.MoneyRatio = 1.1f;
				}
			} else {
				if (car.VerifyGlobalBuffTag("GlobalMaxCullOnTraceBuff")) {
					car.RemoveGlobalBuffTag("GlobalMaxCullOnTraceBuff");
					car.MoneyRatio = 1f;
				}
			}
		}
	}
	/// <summary>
	/// Removes every tag and sets each tagged car's ratio back to exactly 1.
	/// </summary>
	public override void SimulateFinishBuff () {
		base.SimulateFinishBuff();
		foreach (Car car in Main.Instance.GamePlayer.CarMgr.AllCars) {
			if (car == null)
				continue;
			if (car.VerifyGlobalBuffTag("GlobalMaxCullOnTraceBuff")) {
				car.RemoveGlobalBuffTag("GlobalMaxCullOnTraceBuff");
				car.MoneyRatio = 1f;
			}
		}
	}
}
