/*
 * Drives a ship hull's visuals. Each frame it pushes a mask plane into every hull material for the
 * wireframe shader, rocks the hull over time, and swaps particle effects once they finish.
 * Updatewireframe slides the plane's distance between the MaskRange ends. ShipOpenFire launches a
 * shell at a target. On destruction, ShipBehavior plays the explosion, reveals the wireframe over
 * 5 s, and schedules ShipDestroyed 12 s later to sink the hull and grey it out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utility;

public class HullObject : MonoBehaviour {

	[System.Serializable]
	protected struct ShipBehaviorEffect      //动画特效设置  
	{  
		public GameObject m_OpenFireEffect;         //开枪特效  
		public GameObject m_ExplosionEffect;        //船只爆炸特效  
		public GameObject m_DeathEffect;            //战舰残骸特效  
		public GameObject m_ShipSomke;                    //沉船烟雾特效  
	};  

	[SerializeField]
	protected ShipBehaviorEffect m_Desc;                    //船舰动效描述  

	private Vector3 mTargetPos;

	public float perturbation = 3.6f;
	public float Distence;

	public List<Material> HullMaterials;

	/// <summary>
	/// Mask distances along the hull's forward axis; Distence starts at index 0, and
	/// Updatewireframe(true) moves it toward index 1.
	/// </summary>
	public float[] MaskRange = new float[]{ -100, 100 };

	private Color Color_Start = new Color(1, 1, 1, 0);
	private Color Color_End = new Color(1, 1, 1, 1);

	private Coroutine DisCoroutine;

	// Use this for initialization
	void Awake () {

		Renderer[] renders = this.GetComponentsInChildren<Renderer> ();
		Distence = MaskRange [0];

		// Renderer.materials yields per-renderer material instances; they are collected once,
		// without duplicates, so Update can reach every material directly.
		HullMaterials.Clear ();
		foreach (Renderer item in renders) {
			for (int i = 0; i < item.materials.Length; i++) {
				if (!HullMaterials.Contains (item.materials [i])) {
					HullMaterials.Add (item.materials [i]);
					item.materials [i].SetVector ("_V_WIRE_DynamicMaskWorldPos",  transform.forward * Distence + transform.position);
					item.materials [i].SetVector ("_V_WIRE_DynamicMaskWorldNormal", transform.up);
				}
			}
		}
	}

	void Update ()
	{
		foreach (var item in HullMaterials) {
			if(item != null)
			{
				item.SetVector ("_V_WIRE_DynamicMaskWorldPos",  transform.forward * Distence + transform.position);
				item.SetVector ("_V_WIRE_DynamicMaskWorldNormal", transform.forward);
			}
		}

		float angle_X = Mathf.Sin(Time.time);
		float angle_Z = Mathf.Cos(Time.time) * perturbation;

		// X tilt swings ±1/3 degree (sine × 20/60) and Z roll swings ±perturbation degrees (3.6 by
		// default), both with a period of about 2π seconds.
		transform.localEulerAngles =  new Vector3(angle_X * 20 / 60, transform.localEulerAngles.y, angle_Z);

		// When the explosion particles finish, the wreck effect is switched on in their place.
		if (m_Desc.m_ExplosionEffect != null)  
			if (m_Desc.m_ExplosionEffect.activeSelf == true)  
				if (!m_Desc.m_ExplosionEffect.GetComponent<ParticleSystem>().IsAlive())  
				{  
					m_Desc.m_DeathEffect.SetActive(true);  
					m_Desc.m_ExplosionEffect.SetActive(false);  
				}  

		if (m_Desc.m_OpenFireEffect != null)  
			if (m_Desc.m_OpenFireEffect.activeSelf == true)  
				if (!m_Desc.m_OpenFireEffect.GetComponent<ParticleSystem>().IsAlive())  
				{  
					m_Desc.m_OpenFireEffect.SetActive(false); 
				}  
	}

	//开炮  
	public void ShipOpenFire(Vector3 TargetPos)
	{  
		mTargetPos = TargetPos;
		OpenFire(TargetPos, Resources.Load ("Ammo/GunShell"));
	}  

	//设置状态表现  
	public void ShipBehavior(EShipState state)  
	{  
		switch (state) {
		case EShipState.E_BeHit:
			break;  
		case EShipState.E_Destory:  
			AudioClip as1 = Resources.Load ("Sound/KShipExplosion") as AudioClip;
			GetComponent<AudioSource>().PlayOneShot(as1);
			m_Desc.m_ExplosionEffect.SetActive(true);

			Updatewireframe (true, 5f);
			Invoke ("ShipDestroyed", 12f);
			break;  
		default:  
			break;  
		}  
	}  

	//设置战船损坏 
	void ShipDestroyed()
	{
		//开始下沉  
		GetComponent<Animation>().Play();

		if (m_Desc.m_DeathEffect != null)  
			Destroy(m_Desc.m_DeathEffect, 2);  

		if (m_Desc.m_ShipSomke != null)
		{
			m_Desc.m_ShipSomke.SetActive(true);
		}

		foreach (var item in HullMaterials) {
			if (item != null) {
				item.color = new Color(0.5f, 0.5f, 0.5f);
			}
		}
	} 

	//开炮  
	void OpenFire(Vector3 pos,UnityEngine.Object BulltePrefab)  
	{  
		// The muzzle point is taken at the target's height, so the distance and direction below
		// are horizontal.
		Vector3 OpenFirePos = new Vector3(m_Desc.m_OpenFireEffect.transform.position.x,pos.y,m_Desc.m_OpenFireEffect.transform.position.z);
		float distance = Vector3.Distance(OpenFirePos,pos);
		// With a random factor k in 1..2.5, the shell gets horizontal speed distance/k plus upward
		// speed 4.9k; distance 20 and k 2 give 10 toward the target and 9.8 up. VelocityChange
		// sets this velocity regardless of mass.
		float LaucherSpeed = Random.Range (1f, 2.5f);
		float up_speed = distance / LaucherSpeed;
		float gravity = 9.8f / 2f * LaucherSpeed;

		GameObject bullet = Instantiate(BulltePrefab, OpenFirePos, Quaternion.identity) as GameObject;
		bullet.layer = LayerMask.NameToLayer ("Bullet");
		Rigidbody bulletRigidbody = bullet.GetComponent<Rigidbody> ();
		Vector3 bodyVec = ((pos - OpenFirePos).normalized * up_speed) + new Vector3(0, gravity, 0);
		bulletRigidbody.AddForce (bodyVec, ForceMode.VelocityChange);
		Destroy (bullet, 3f);

		AudioClip as1 = Resources.Load ("Sound/KOpenFire") as AudioClip;
		GetComponent<AudioSource>().PlayOneShot(as1);

		m_Desc.m_OpenFireEffect.transform.LookAt (mTargetPos);
		m_Desc.m_OpenFireEffect.SetActive(true); 
	}  

	//show表示显示
	public void Updatewireframe(bool show, float continueTime =1f)
	{
		// show=true sweeps from MaskRange[0] to MaskRange[1], and false sweeps the reverse; a
		// continueTime of 0 or less jumps straight to the end.
		float fromDis = show ? MaskRange[0] : MaskRange[1];
		float endDis = show ? MaskRange[1] : MaskRange[0];

		if (continueTime <= 0) {
			Distence = endDis;
		} else {
			if (DisCoroutine != null) {
				StopCoroutine (DisCoroutine);
			}
			DisCoroutine = StartCoroutine (FlashFrame (fromDis, endDis, continueTime));
		}
	}

	IEnumerator FlashFrame(float from,float to, float useTime)
	{
		// T grows by deltaTime/useTime, so the sweep takes about useTime seconds.
		float scale = 1f / useTime;
		float T = 0;
		while (T <= 1) {
			Distence = Mathf.Lerp (from, to, T);
			T += Time.deltaTime * scale;
			yield return null;
		}
	}

	public void OnShipChecked(bool isCheck)
	{
		if (HullMaterials != null && HullMaterials.Count > 0) {
			
			// The unselected colour is replaced by the selected one when isCheck is true, and is
			// written to "_V_WIRE_Color" on every hull material.
			Color col = new Color (0.1176471f, 0.5294118f, 0.9333333f, 1);
			if (isCheck) {
				col = new Color (1, 0.2705882f, 0, 1);
			}

			for (int i = 0; i < HullMaterials.Count; i++) {
				HullMaterials[i].SetColor ("_V_WIRE_Color", col);
			}
		}
	}
}
