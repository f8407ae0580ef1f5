/*
 * Drives one game unit as a Unity component. Each frame, Update runs knockback or navigation
 * movement, then throttled AI callbacks, then buff ticking. LateUpdate advances the active skill,
 * pushes the pending animator state, animates the damage flash, places floating GUI and spawns
 * afterimages; both methods do less when the unit is farther than m_minUpdateDis from the scene
 * camera. Animation goes through a pending-motion field: changeMotion checks priorities and exit
 * times and records a hash, and updateMotion writes it into the animator's control integer. Buffs
 * feed a lazily rebuilt final attribute set through a dirty flag, and SP4 skill calls are
 * forwarded to a Unit stored in m_customData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SOLVATOR
{
	[AddComponentMenu("Units/Unit")]
	public partial class Unit : MonoBehaviour
	{
		/// <summary>
		/// Backing field for m_cachedTransform, filled on first access so the component lookup
		/// happens once per instance.
		/// </summary>
		private Transform mTrans;
		
		public Transform m_cachedTransform { get { if(mTrans == null) mTrans = transform; return mTrans; } }
		
		public float m_createTime = 0;
		
		/// <summary>
		/// Set in Awake from GetHashCode and passed to genFightNum as the owner id for damage
		/// numbers; heal and miss texts pass 0 instead.
		/// </summary>
		int m_hashCode = 0;
		
		/* if m_minUpdateDis > 0 and camera is too far,no update for performance and lod render */
		public int m_minUpdateDis = 0;
		
		[d.Marker]
		public float m_tempCheckDis = 0f;
		
		/* drop data */
		public Dictionary<int,UnitDropGroup> m_dropGroups;
		
		/* player data */
		public VocationData m_playerData = null;

		/* for cs lua script */
		public int m_scriptIndex;
		
		/// <summary>
		/// Arbitrary payload; when it holds a Unit, every SP4 skill query and use on this unit is
		/// answered by that Unit instead.
		/// </summary>
		public object m_customData = null;
		
		/// <summary>
		/// Seconds between AI ticks; AIUpdateRate exposes the same value as ticks per second.
		/// </summary>
		protected float m_aiUpdateGap = 0.2f;
		/// <summary>
		/// Time of the last AI tick; Start and delayAI overwrite the -999 placeholder to schedule
		/// the next tick.
		/// </summary>
		protected float m_aiLastUpdateTime = -999;
		protected float m_aiRadius = 10;
		
		protected bool m_aiEnable = true;
		
		/// <summary>
		/// Flags value: each Is* property tests one bit, so a unit can be, for example, both Boss
		/// and Machine.
		/// </summary>
		public UnitType m_unitType = UnitType.Normal;
		
		/// <summary>
		/// Global switch shared by all units; while set, updateAI still advances each unit's tick
		/// clock but skips the callback.
		/// </summary>
		public static bool s_aiPauseAllUnits = false;
		
		public object m_aiInstance = null;
		
		public delegate bool AI_IsAttacker();
		/// <summary>
		/// Besides answering IsAttacker, a non-null value here is what AIEnable treats as "this
		/// unit has AI".
		/// </summary>
		public AI_IsAttacker m_aiIsAttacker = null;
		
		public delegate void AI_Update();
		public AI_Update m_aiUpdate = null;
		
		/// <summary>
		/// Called for damage results only after AIListenAllDamage registers onUnitDamagedAI with
		/// DamageMng, and only while the AI is enabled.
		/// </summary>
		public DamageMng.OnUnitDamageResultFun m_aiOnUnitDamaged = null;
		protected bool m_aiListenAllDamage = false;
		
		public Animator m_animator = null;
		/// <summary>
		/// Motion hash requested by changeMotion or moveTo but not yet confirmed in the animator; 0
		/// means nothing is pending. updateMotion clears it once layer 0's current state matches.
		/// </summary>
		protected int m_nextMotionNameHash = 0;
		/// <summary>
		/// Animator speed applied when the pending motion becomes the current state; negative
		/// requests are stored as 1.
		/// </summary>
		protected float m_nextMotionSpeed = 1;
		protected int m_defaultIdleMotionHash = MotionHash.Idle;
		protected int m_defaultMoveMotionHash = MotionHash.Run;
		/// <summary>
		/// Per-unit priority and exit-time overrides, consulted only when a caller passes
		/// useCustomMotion or by skill code that always passes it.
		/// </summary>
		protected Dictionary<int, MotionHash.MotionBase> m_customMotionMap = null;
		
		protected class BoneEffect
		{
			public Transform eftTrans;
			public float lifeTime;
			public bool valid = true;
		};
		// boneEffect
		protected CSList<BoneEffect> m_boneEffects = null;
		
		/// <summary>
		/// Cached in Awake; BoundSize derives every size, height and radius of the unit from it.
		/// </summary>
		protected Collider m_cacheCollider = null;
		
		/* height fix for bone skin mesh rendererer lead bound error */
		public float m_fixHeight = 0;
		
		/// <summary>
		/// Union of the states of all entries in m_listBuff; addBuff sets bits, removeBuff and
		/// updateBuffs clear them.
		/// </summary>
		[System.NonSerialized]
		protected UnitState m_buffStateSet = UnitState.Normal; // == |( m_listBuff.state )
		
		/// <summary>
		/// Kept in ascending UnitState order by addBuff, with at most one entry per state;
		/// FinalAttrSet applies modifiers in this order.
		/// </summary>
		protected List<Buff> m_listBuff = new List<Buff>();
		
		/* base attr of unit */
		protected UnitAttrSet m_baseAttrSet = new UnitAttrSet();
		/// <summary>
		/// Dirty flag set by every base attribute or buff change; FinalAttrSet rebuilds on its next
		/// read. Starting true makes the first read build the set.
		/// </summary>
		protected bool m_attrChanged = true;
		/// <summary>
		/// Cached result of the last rebuild; curHP and curRage live here and are carried over
		/// through each rebuild.
		/// </summary>
		protected UnitAttrSet m_finalAttrSet = new UnitAttrSet();
		
		/*****************************
		 * default camera parameter
		 */
		public LookAtPos m_cameraLookAtPos = LookAtPos.Body;
		
		public float m_cameraDis = 7;
		
		public float m_cameraDisMin = 2;
		
		public float m_cameraDisMax = 10;
		
		public float m_cameraPitch = 45;
		
		public float m_cameraPitchMax = 60;
		
		public float m_cameraPitchMin = 0;
		
		public float m_cameraYaw = 180;
		
		public bool m_cameraFollowBack = false;
		
		public float m_cameraFollowBackDis = 7;
		
		public float m_cameraFollowBackPitch = 15;
		
		public float m_cameraFollowBackYaw = 180;
		
		public bool m_cameraCheckHit = true;
		
		public float m_cameraSmoothTime;
		
		
		protected bool m_enableRenders = true;
		protected bool m_enableParticles = true;
		
		public CampType m_campType;
		
		/*****************************
		 * hit effect
		 */
		public string m_hitEffect = null;
		public string m_hitSE = null;
		
		/*****************************
		 * die effect
		 */
		public string m_dieEffect = null;
		public string m_dieSE = null;
		public bool m_dieHide = false;
		
		
		/*****************************
		 * ghost
		 */
		const int GhostCount = 10;
		/// <summary>
		/// Seconds for a ghost's alpha to fall from 1 to 0.
		/// </summary>
		const float GhostTime = 1;
		/// <summary>
		/// Minimum seconds between two ghost spawns; with GhostCount slots the ring covers about
		/// one second of trail.
		/// </summary>
		const float GhostGap = 0.1f;
		
		/// <summary>
		/// Next slot of the ghost ring to reuse; wraps to 0 after the last slot.
		/// </summary>
		int m_curGhostIndex = 0;
		float m_lastGhostTime = 0;
		/// <summary>
		/// Skill the ghost trail is bound to; updateGhost switches ghosts off once the current
		/// skill is no longer this one.
		/// </summary>
		SkillIndex m_ghostSkill = SkillIndex.None;
		
		class Ghost
		{
			public GameObject go;
			public Transform trans;
			public Mesh mesh;
			public Material[] materials;
			public float startTime = 0;//Time.time
			
			public float alpha	
			{ 
				get
				{
					// Linear fade: 0.25 s after spawn the alpha is 0.75, and from 1 s on it stays
					// clamped at 0.
					return Mathf.Clamp01(1 - (Time.time - startTime) / GhostTime); 
				}
			}
		};
		/// <summary>
		/// Null means ghosts are off; otherwise GhostCount slots filled lazily by updateGhost.
		/// </summary>
		Ghost[] m_ghosts = null;
		
		
		/*****************************
		 * gui
		 */
		 
		public string m_guiPhoto = null;
		
		public bool m_guiShowHP = false;
		/// <summary>
		/// Created lazily by updateGUI and handed back to UIFloatMng by updateGUI or clearGUI.
		/// </summary>
		protected UISlider m_guiBarHP = null;
		
		public bool m_guiShowName = false;
		protected UILabel m_guiLableName = null;
		
		public string m_title = null;
		protected UISprite m_guiImgTitle = null;
		
		
		/*****************************
		 * damage lightness
		 */
		private const iTween.EaseType LightnessAniEaseType = iTween.EaseType.easeOutQuart;
		/// <summary>
		/// The hit flash runs for 0.3 s, easing _Lightness from 0.5 to 10 before restoring the
		/// stored originals.
		/// </summary>
		private const float LightnessAniTime = 0.3f;
		private const float LightnessAniMinPower = 0.5f;
		private const float LightnessAniMaxPower = 10;
		/// <summary>
		/// The three lists are parallel: index i holds a material, its original _Lightness and its
		/// original shader.
		/// </summary>
		protected List<Material> m_listLightnessMaterial = new List<Material>();
		protected List<float> m_listLightnessPowerOri = new List<float>();
		protected List<Shader> m_listLightnesShaderOri = new List<Shader>();
		/// <summary>
		/// Time.time when the current hit flash started; negative means no flash is running.
		/// </summary>
		protected float m_attackedMaterialAniTime = -1;
		
		/*****************************
		 * move
		 */
		
		public float m_originalMoveSP = 5;
		/// <summary>
		/// Angular speed used before a NavMeshAgent exists and copied into the agent when NavEnable
		/// creates it.
		/// </summary>
		public float m_originalAngularSP = 360;
		
		public NavMeshAgent m_navMeshAgent = null;
		protected NavMeshObstacle m_navMeshObstacle = null;
		
		/// <summary>
		/// True while a moveTo destination is being pursued; stopMove clears it, including on
		/// arrival in updateMove.
		/// </summary>
		protected bool m_bNavMoving = false;
		protected Vector3 m_curNavDestPos;
		/// <summary>
		/// Avoidance type requested by callers, restored when an IgnoreCollide buff ends.
		/// </summary>
		private ObstacleAvoidanceType m_navAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
		/// <summary>
		/// Full agent acceleration, used whenever the move animation is already playing or a move
		/// stops.
		/// </summary>
		const float MaxAcceleration = 100;
		
		protected bool m_bDoingFace = false;
		/// <summary>
		/// Target yaw in degrees as produced by eulerAngles.y, so in the range 0 to 360.
		/// </summary>
		protected float m_destFaceAngle;
		
		protected Vector3 m_hitBackDir = Vector3.one;
		/// <summary>
		/// Remaining knockback distance; any value at or below 0 means no knockback is active.
		/// </summary>
		protected float m_hitBackRemainDis = -1;
		protected const float HitBackSpeed = 10;
		
		protected float m_lastRandomMoveTime = -999;
		/// <summary>
		/// Random.Range with int bounds excludes the max, so this picks -90 or 90 once per
		/// instance, fixing which side fallback moves in moveToTargetRandom go to.
		/// </summary>
		protected float m_defaultRandomMoveAngle = Random.Range(0, 2) <= 0 ? (-90) : 90;
		
		public Unit m_followTarget = null;
		/// <summary>
		/// Distance kept from m_followTarget by updateMove.
		/// </summary>
		public float m_followDis = 1.5f;
		
		public string m_moveFootEffect = null;
		public string m_moveFootSE = null;
		
		protected Transform m_moveFootEffectTrans = null;
		/// <summary>
		/// Time of the last footstep sound; updateMove plays one at most once per second.
		/// </summary>
		protected float m_moveFootSELastTime = 0;
		
		/*****************************
		 * shadow
		 */
		public ShadowType m_shadowType = ShadowType.Static;
		
		protected GameObject m_shadowObj = null;
		protected SkinnedMeshRenderer m_smRender = null;
		
		protected Unit m_curSkillTarget = null;
		/// <summary>
		/// False until updateSkillUse first sees the skill's motion playing; then start effects and
		/// sounds fire once.
		/// </summary>
		protected bool m_curSkillRealStart = false;
		
		/// <summary>
		/// One slot per SkillIndex value; a null slot means the unit has no skill there.
		/// </summary>
		protected ISkill[] m_skills = new ISkill[(int)SkillIndex.Max];
		/// <summary>
		/// Seconds after a combo stage starts during which its next stage counts as ready in
		/// getSkillCD and useComboSkill.
		/// </summary>
		public static float ComboValidGap = 5;
		protected SkillIndex m_curSkillIndex = SkillIndex.None;
		protected List<Transform> m_curSkillStartEffects = new List<Transform>();
		/// <summary>
		/// Last skill that ended, so getLaseUseSkill can still report it after m_curSkillIndex
		/// returns to None.
		/// </summary>
		protected SkillIndex m_previousSkillIndex = SkillIndex.None;
		
		protected const float StopParticleLoopTime = 0.5f;
		
		/*****************************
		 * attr for effect & se
		 */
		public UnitWeaponType m_weaponType = UnitWeaponType.Unarmed;
		public UnitArmorType m_armorType = UnitArmorType.None;
		
		#region unity_logic
		protected virtual void Awake()
		{
			// Cached once so damage texts get a stable owner id without repeated calls.
			m_hashCode = GetHashCode();
			// An Animator assigned in the inspector is kept; otherwise the first one in the
			// children is used.
			if(m_animator == null)
				m_animator = gameObject.GetComponentInChildren<Animator>();
			m_cacheCollider = gameObject.GetComponent<Collider>();
		}
		
		protected virtual void Start ()
		{
			m_createTime = Time.time;
			// Puts the next AI tick 0.2 s after Start whatever the gap: with gap 1.0 the stamp
			// becomes now - 0.8, and updateAI fires once 1.0 s has passed since that stamp.
			m_aiLastUpdateTime = Time.time - m_aiUpdateGap + 0.2f; // 0.2s delay ai run
			
			reCalculateShadow();
			
			// Materials may already have been collected by a lightness call made before Start.
			if(m_listLightnessMaterial.Count == 0)
				reCollectMaterials();
			
			// Registration is paired with removeUnit in OnDestroy.
			UnitMng.Instance.addUnit(this);
		}
		
		protected virtual void OnDestroy()
		{
			// Widgets, the damage listener and ghost meshes are released before the unit leaves
			// UnitMng.
			clearGUI();
			clearAI();
			clearGhost();
			
			// The manager is touched only when it still exists.
			if(UnitMng.HasInstance)
				UnitMng.Instance.removeUnit(this);
				
			// apply mesh for dynamic skin mesh
			if(SMRender!=null)
			{
				Mesh mesh = SMRender.sharedMesh;
				// Only a mesh named "dynamic" is destroyed, so a mesh loaded as an asset and
				// assigned to the renderer is left alone.
				if(mesh!=null && mesh.name.Equals("dynamic"))
				{
					Object.Destroy(mesh);
					SMRender.sharedMesh = null;
				}
			}
		}
		
		protected virtual void Update()
		{
			// With m_minUpdateDis 30 and the camera 35 away, this frame runs no movement, AI or
			// buff update; without a valid camera nothing runs either.
			if(m_minUpdateDis > 0)
			{
				Camera cam = SceneCamera.Instance.ValidCamera;
				if(cam == null)
				{
					return;
				}
				if(Vector3.Distance(m_cachedTransform.localPosition, cam.transform.position) >= m_minUpdateDis)
				{
					return;
				}
			}

			// Movement runs first, then AI, then buff expiry and damage ticks.
			updateMove();
			
			updateAI();
			
			updateBuffs();
		}

		protected virtual void LateUpdate()
		{
			if(m_minUpdateDis > 0)
			{
				Camera cam = SceneCamera.Instance.ValidCamera;
				if(cam == null)
				{
					clearGUI();
					// Culled units drop their floating GUI but keep pushing pending motions into
					// the animator.
					updateMotion();
					return;
				}
				if(Vector3.Distance(m_cachedTransform.localPosition, cam.transform.position) >= m_minUpdateDis)
				{
					clearGUI();
					updateMotion();
					return;
				}
			}
		
			// updateSkillUse must see a pending motion before updateMotion confirms and clears it,
			// because it treats any other pending hash as an interruption.
			updateSkillUse();
		
			updateMotion();
			updateMaterial();
			updateGUI();
			
			updateGhost();
		}
		
		protected virtual void OnEnable()
		{
		}
		
		protected virtual void OnDisable()
		{
			// When the object is being deactivated, activeSelf is already false, so this call
			// takes updateGUI's clear path.
			if(IBaseUI<UIFloatMng>.HasInstance)
				updateGUI();
			
			clearGhost();
		}
		
		protected virtual void OnBecameVisible()
		{}
		
		protected virtual void OnBecameInvisible()
		{}
		#endregion
		#region drop
		public void addDropItem(int dropGroupTag, Item item, int weight)
		{
			// Groups are keyed by tag and created on first use; each group yields at most one drop
			// in randomDrops.
			if(m_dropGroups==null)
				m_dropGroups = new Dictionary<int, UnitDropGroup>();
			UnitDropGroup group;
			if(!m_dropGroups.TryGetValue(dropGroupTag, out group))
			{
				group = new UnitDropGroup();
				m_dropGroups.Add(dropGroupTag, group);
			}
			group.addDrop(item, weight);
		}
		
		public List<UnitDrop> randomDrops()
		{
			List<UnitDrop> ret = new List<UnitDrop>();
			
			if(m_dropGroups!=null)
			{
				foreach(KeyValuePair<int, UnitDropGroup> p in m_dropGroups)
				{
					int curWeight = 0;
					// Random.Range(int,int) excludes the max. With weights 3 and 7 and a whole
					// weight of 10, rolls 0-2 pick the first drop and 3-9 the second; a roll past
					// every span adds nothing for that group.
					int randWeight = Random.Range(0, p.Value.m_wholeWeight);
					foreach(UnitDrop d in p.Value.drops)
					{
						if(randWeight >= curWeight && randWeight < curWeight+d.weight)
						{
							ret.Add(d);
							break;
						}
						curWeight += d.weight;
					}
				} // end foreach group
			} // end if groups
			
			return ret;
		} // end method
		#endregion
		#region player_data
		public bool IsCaptain
		{
			get
			{
				return (m_unitType & UnitType.Captain) != 0;
			}
		}
		
		public bool IsBoss
		{
			get
			{
				return (m_unitType & UnitType.Boss) != 0;
			}
		}
		
		public bool IsHero
		{
			get
			{
				return (m_unitType & UnitType.Hero) != 0;
			}
		}
		
		public bool IsMachine
		{
			get
			{
				return (m_unitType & UnitType.Machine) != 0;
			}
		}
		
		public bool IsWood
		{
			get
			{
				return (m_unitType & UnitType.Wood) != 0;
			}
		}
		
		public bool IsGold
		{
			get
			{
				return (m_unitType & UnitType.Gold) != 0;
			}
		}
		
		public bool IsOrgan
		{
			get
			{
				return (m_unitType & UnitType.Organ) != 0;
			}
		}
		
		public bool IsFlesh
		{
			get
			{
				// Flesh means none of the Machine, Wood, Gold or Organ bits is set.
				if(IsMachine) return false;
				if(IsWood) return false;
				if(IsGold) return false;
				if(IsOrgan) return false;
				return true;
			}
		}
		
		public Color TypeColor
		{
			get
			{
				// The first matching flag wins, so a unit flagged both Captain and Boss gets the
				// Captain color.
				if(IsCaptain)
					return new Color(0, 0.6f, 1);
				if(IsBoss)
					return new Color(1, 0.6f, 0); // 255,153,0
				if(IsHero)
					return new Color(1, 1, 0); // 255,255,0
				if(IsMachine)
					return new Color(0.6f, 0.6f, 0.6f); // 153,153,153
				if(IsWood)
					return new Color(0.6f, 1, 0); //153,255,0
				if(IsGold)
					return new Color(1, 1, 0); // 255,255,0
				return Color.white;
			}
		}
		#endregion
		#region ai
		public float AIUpdateRate
		{
			get 
			{
				// The default gap of 0.2 s reads back as 5 ticks per second.
				return 1f / m_aiUpdateGap;
			}
			set
			{
				// A rate of 10 gives a 0.1 s gap; zero or negative rates fall back to the 0.2 s
				// default.
				if(value>0f)
					m_aiUpdateGap = 1f / value;
				else
					m_aiUpdateGap = 0.2f;
			}
		}
		
		public float AIRadius
		{
			get
			{
				return m_aiRadius;
			}
			set
			{
				m_aiRadius = value;
			}
		}
		
		public bool AIEnable
		{
			get
			{
				// Enabled only when an attacker hook exists as well as the flag.
				return m_aiIsAttacker!=null && m_aiEnable;
			}
			set
			{
				m_aiEnable = value;
			}
		}
		
		public bool IsAttacker
		{
			get
			{
				return m_aiIsAttacker != null && m_aiIsAttacker();
			}
		}
		
		public bool AIListenAllDamage
		{
			get
			{
				return m_aiListenAllDamage && m_aiEnable;
			}
			set
			{
				// Registering only on a change keeps the handler from being added twice; clearAI
				// removes it on destroy.
				if(m_aiListenAllDamage != value)
				{
					m_aiListenAllDamage = value;
					if(m_aiListenAllDamage)
						DamageMng.Instance.regeditDamageResultFun(onUnitDamagedAI);
					else
						DamageMng.Instance.removeDamageResultFun(onUnitDamagedAI);
				}
			}
		}
		
		public void delayAI(float time)
		{
			// With gap 0.2, delayAI(1) sets the stamp to now + 0.8, so the next tick waits until
			// now + 1.0.
			m_aiLastUpdateTime = Time.time - m_aiUpdateGap + time;
		}
		
		protected void updateAI()
		{
			if(Time.time - m_aiLastUpdateTime < m_aiUpdateGap)
				return;
			
			// The stamp is taken before the pause check, so paused units still consume ticks and
			// resume on their normal rhythm.
			m_aiLastUpdateTime = Time.time;
		
			if(s_aiPauseAllUnits)
				return;
				
			// Dead, dizzy or stoned units run no AI callback.
			if(m_aiEnable && m_aiUpdate!=null && IsCanAttack)
				m_aiUpdate();
		}
		
		public void onUnitDamagedAI(IDamage src, DamageResult result)
		{
			// Damage results reach the AI hook only while AI is enabled.
			if(m_aiEnable && m_aiOnUnitDamaged!=null)
				m_aiOnUnitDamaged(src, result);
		}
		
		private void clearAI()
		{
			// Unregisters only if AIListenAllDamage had registered the handler.
			if(m_aiListenAllDamage && DamageMng.HasInstance)
				DamageMng.Instance.removeDamageResultFun(onUnitDamagedAI);
		}
		#endregion
		#region motion
		public bool EnableAnimator
		{
			get
			{
				return m_animator!=null && m_animator.enabled;
			}
			set
			{
				if(m_animator!=null)
					m_animator.enabled = value;
			}
		}
		
		public int getCurMotionHash()
		{
			if(m_animator == null)
				return 0;
			// Reads layer 0 only, as every motion query here does.
			return m_animator.GetCurrentAnimatorStateInfo(0).nameHash;
		}
		
		public float getCurMotionProcess()
		{
			if(m_animator == null)
				return 0;
			AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
			// A zero-length state counts as finished (1); looping states can report values above
			// 1.
			if(info.length < float.Epsilon)
				return 1;
			return info.normalizedTime;
		}
		
		public float getCurMotionExitTime()
		{
			if(m_animator == null)
				return 0;
			// Exit time looked up with the unit's custom overrides.
			return MotionHash.exitTime( m_animator.GetCurrentAnimatorStateInfo(0).nameHash, m_customMotionMap);
		}
		
		public void setDefaultIdleMotion(int motionHash)
		{
			if(m_defaultIdleMotionHash != motionHash)
			{
				m_defaultIdleMotionHash = motionHash;
				// Played at once with changeMotionForce, so the new idle shows even in the middle
				// of another motion.
				changeMotionForce(motionHash);
			}
		}
		
		public void setDefaultMoveMotion(int motionHash)
		{
			if(m_defaultMoveMotionHash != motionHash)
				m_defaultMoveMotionHash = motionHash;
		}
		
		public void addCustomMotionBase(int motionHash, int priority, float exitTime, float faceExitTime, bool replayWhenFinish)
		{
			if(m_customMotionMap==null)
				m_customMotionMap = new Dictionary<int, MotionHash.MotionBase>();
		
			// Starts from the default entry for this hash and stores the overridden copy per unit,
			// replacing any earlier override for the same hash.
			MotionHash.MotionBase mb = MotionHash.FindMotionBase(motionHash);
			
			mb.priority = priority;
			mb.exitTime = exitTime;
			mb.faceExitTime = faceExitTime;
			mb.rePlay = replayWhenFinish;
			
			if(m_customMotionMap.ContainsKey(motionHash))
				m_customMotionMap[motionHash] = mb;
			else
				m_customMotionMap.Add(motionHash, mb);
		}
		
		public bool isChangeMotionEnable(int motionHash, bool useCustomMotion = false)
		{
			if(m_animator!=null)
			{
				// A stoned unit accepts only Die.
				if(IsStone && motionHash != MotionHash.Die) // stone -> can not change motion
					return false;
					
				Dictionary<int, MotionHash.MotionBase> customMap = useCustomMotion ? m_customMotionMap : null;
				
				int curpriority = MotionHash.priority(motionHash, customMap);
				// A pending request is compared first: higher priority replaces it, lower is
				// refused, and equal priority falls through to the checks against the playing
				// state.
				if(m_nextMotionNameHash != 0)
				{
					int nextpriority = MotionHash.priority(m_nextMotionNameHash, customMap);
					if(curpriority > nextpriority) 
						return true;  // priority higher
					else if(curpriority < nextpriority)
						return false; // priority lower
					// if priority equal, then look for other checker ...
				}
			
				// Example: a non-looping attack at 40 % with exit time 0.6 refuses an
				// equal-priority request, unless it is a replayable repeat of itself, but a
				// higher-priority motion passes here.
				AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
				int currentProcess = MotionHash.priority(info.nameHash, customMap);
				if(curpriority > currentProcess) // priority higher
					return true;
				
				// Looping states such as idle or run can always be left.
				if(info.loop)
					return true;
				
				// if rePlay when finish && current is, replay current erery times
				if(motionHash==info.nameHash && MotionHash.rePlay(info.nameHash, customMap))
					return true; 
				
				// exitTime
				if( getCurMotionProcess() >= MotionHash.exitTime(info.nameHash, customMap) )
					return true;
			}
			
			return false;
		}
		
		public bool isChangeFaceEnable(bool useCustomMotion = false)
		{
			if(m_animator!=null)
			{
				// Stoned units cannot turn.
				if(IsStone) // stone -> can not face
					return false;
				
				AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
				// Looping states allow turning at any time; other states only after their face
				// exit time.
				if(info.loop)
					return true;
					
				Dictionary<int, MotionHash.MotionBase> customMap = useCustomMotion ? m_customMotionMap : null;
				
				
				// faceExitTime
				if( getCurMotionProcess() >= MotionHash.faceExitTime(info.nameHash, customMap) )
					return true;
			}
			
			return false;
		}
		
		public bool changeMotion(int motionHash, float speed = -1, bool useCustomMotion = false)
		{
			// Refused requests change nothing. An accepted request for the non-looping motion that
			// is already playing restarts it from time 0 instead of letting it finish.
			if(!isChangeMotionEnable(motionHash, useCustomMotion))
				return false;
			
			// play again
			
			AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
			
			// avoided play not loop motion again
			if(info.nameHash == motionHash && !info.loop)
				m_animator.Play(motionHash, 0, 0);
			
			// Only recorded here; updateMotion writes the hash into the animator's control integer
			// in LateUpdate.
			m_nextMotionNameHash = motionHash;
			m_nextMotionSpeed = speed>=0 ? speed : 1;
			
			
			// changeMotion leaves culling to renderers, while changeMotionForce switches to
			// AlwaysAnimate; the mode set by the last call stays.
			if(m_animator.cullingMode != AnimatorCullingMode.BasedOnRenderers)
				m_animator.cullingMode = AnimatorCullingMode.BasedOnRenderers;
			
			return true;
		}
		
		public bool changeAttackedMotion(int motionHash, Vector3 hitDir)
		{
			// A hit always cancels navigation.
			if(IsNavMoving)
				stopMove();
			
			int curMotionHash = getCurMotionHash();
			float curProcess = getCurMotionProcess();
			// Inside the juggle window (FloatUp between 5 % and 32 %, any Floating, or FloatDown
			// in its first 10 %), a new hit keeps the unit Floating and turns it toward the hit.
			if( (
					curMotionHash==MotionHash.FloatUp 
					&& curProcess>0.05f
					&& curProcess<0.32f // ((15-3+1)/68f, 28/69f) ~= (0.0588, 0.3188) 
				) 
				|| curMotionHash==MotionHash.Floating
				|| (curMotionHash==MotionHash.FloatDown && curProcess<0.1f)) // ((36-5+1)/34f, 4/34f) = (0.88235, 0.11764)
			{
				if(changeMotion(MotionHash.Floating, -1, true))
				{
					faceToDir(hitDir);
					return true;
				}
			}
			
			
			// Any float request outside the window starts at FloatUp; if that motion is refused,
			// the hit plays nothing.
			if(motionHash==MotionHash.FloatUp || motionHash==MotionHash.Floating || motionHash==MotionHash.FloatDown)
			{
				// we only respect up-float
				if(changeMotion(MotionHash.FloatUp, -1, true))
				{
					faceToDir(hitDir);
					return true;
				}
				else
					return false;
			}
			else
			{
				// Other hit motions use the unit's custom priority table.
				return changeMotion(motionHash, -1, true);
			}
		}
		
		public void changeMotionForce(int motionHash, float speed = -1, bool useCustomMotion = false)
		{
			if(m_animator!=null)
			{
				// Bypasses the priority checks and writes the control integer and pending hash
				// too, so updateMotion agrees with the forced state.
				m_animator.Play(motionHash, 0, 0);
				m_animator.SetInteger(MotionHash.CtrlIndexHash, motionHash);
				m_animator.speed = speed>=0 ? speed : 1;
				
				m_nextMotionNameHash = motionHash;
				m_nextMotionSpeed = speed>=0 ? speed : 1;
				
				if(m_animator.cullingMode != AnimatorCullingMode.AlwaysAnimate)
					m_animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			}
		}
		
		private void updateMotion()
		{
			if(m_animator!=null)
			{
				// Pending branch: keep driving the controller until layer 0 reports the requested
				// state.
				if(m_nextMotionNameHash != 0)
				{
					m_animator.SetInteger(MotionHash.CtrlIndexHash, m_nextMotionNameHash);
					AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
					// Once the state is reached, the pending hash is cleared and the requested
					// speed applied.
					if(info.nameHash == m_nextMotionNameHash)
					{
						m_nextMotionNameHash = 0;
						m_animator.speed = m_nextMotionSpeed;
					}
					else
					{
						// For a state lasting 3 s, time is 0.3, so the speed becomes 1.5 times the
						// requested value; for a 1 s state (time 0.1) the requested speed is used
						// unchanged.
						float time = info.length * 0.1f;
						if( time > 0.2f)
						{
							// 将前一帧的时间拉长 到至少1帧, 下一帧就可以切换完成
							m_animator.speed = m_nextMotionSpeed * (time/0.2f);
						}
						else
						{
							m_animator.speed = m_nextMotionSpeed;
						}
					}
				}
				else // idle
				{
					AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
					
					// Dizzy units fall back to the Dizzi motion instead of the default idle.
					int hashCtrl = IsDizzi ? MotionHash.Dizzi : m_defaultIdleMotionHash;
					
					// Floating is left automatically through FloatDown once its exit time is
					// reached.
					if(info.nameHash==MotionHash.Floating)
					{
						// auto change to float_down
						if( getCurMotionProcess() >= MotionHash.exitTime(info.nameHash, m_customMotionMap) )
						{
							changeMotion(MotionHash.FloatDown, -1, true);
						}
					}
					else if(info.nameHash != hashCtrl 
						&& info.nameHash != MotionHash.Die
						&& info.nameHash != MotionHash.Stone)
					{
						// Idle variants may play to 90 % before returning to the default idle;
						// other motions return at once, except Die and Stone, which hold.
						if(MotionHash.isIdle(info.nameHash))
						{
							if( info.normalizedTime >= 0.9f )
								changeMotion(hashCtrl);
						}
						else
							changeMotion(hashCtrl);
					}
				}
			} // end if m_animator
		}
		#endregion
		#region attr
		public UnitAttrSet FinalAttrSet
		{
			get
			{
				if(m_attrChanged)
				{
					m_attrChanged = false;
					
					// Runtime values are saved because the rebuild clones a fresh set that would
					// overwrite them.
					int curhp = m_finalAttrSet.curHP;
					int currage = m_finalAttrSet.curRage;
					int movesp = m_finalAttrSet.moveSpeed;
					// Player data, when present, replaces the base set as the starting point.
					m_finalAttrSet = m_playerData==null ? m_baseAttrSet.clone() : m_playerData.attrSet.clone();
					for(int i=0,imax=m_listBuff.Count; i<imax; ++i)
					{
						Buff buff = m_listBuff[i];
						if(buff.m_attrAdditionFun != null)
						{
							buff.m_attrAdditionFun(buff, m_finalAttrSet);
						}
						else // use cs script fun
						{
							// A buff without a C# modifier calls the static function on script
							// class "CSBuff" named after its state, so a Stone buff calls "Stone".
							MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSBuff", buff.m_state.ToString(), buff, m_finalAttrSet);
						}
					}
					
					// Percent modifiers: maxHP 1000 with buffPercentHP 20 gives floor(1000 × 1.2)
					// = 1200, and -50 gives 500. maxHP and phyDef never fall below 1, the others
					// never below 0.
					m_finalAttrSet.maxHP = Mathf.Max(1, Mathf.FloorToInt(m_finalAttrSet.maxHP * (1 + m_finalAttrSet.buffPercentHP*0.01f)));
					m_finalAttrSet.phyDam = Mathf.Max(0, Mathf.FloorToInt(m_finalAttrSet.phyDam * (1 + m_finalAttrSet.buffPercentPhyDam*0.01f)));
					m_finalAttrSet.phyDef = Mathf.Max(1, Mathf.FloorToInt(m_finalAttrSet.phyDef * (1 + m_finalAttrSet.buffPercentPhyDef*0.01f)));
					m_finalAttrSet.hitRate = Mathf.Max(0, Mathf.FloorToInt(m_finalAttrSet.hitRate * (1 + m_finalAttrSet.buffPercentHitRate*0.01f)));
					m_finalAttrSet.avoidRate = Mathf.Max(0, Mathf.FloorToInt(m_finalAttrSet.avoidRate * (1 + m_finalAttrSet.buffPercentAvoidRate*0.01f)));
					m_finalAttrSet.critRate = Mathf.Max(0, Mathf.FloorToInt(m_finalAttrSet.critRate * (1 + m_finalAttrSet.buffPercentCritRate*0.01f)));
					
					m_finalAttrSet.curHP = curhp;
					m_finalAttrSet.curRage = currage;
					
					// move speed
					if(movesp != m_finalAttrSet.moveSpeed)
					{
						// moveSpeed is a percentage of m_originalMoveSP: 120 with an original of 5
						// sets the agent to 6. It is pushed only when the value differs from the
						// previous set.
						CurMoveSpeed = m_originalMoveSP * (m_finalAttrSet.moveSpeed * 0.01f);
					}
				}
				
				return m_finalAttrSet;
			}
		}
		
		public bool IsDie
		{
			get
			{
				// Reads the cached set directly, so checking for death never triggers a rebuild;
				// rebuilds keep curHP anyway.
				return m_finalAttrSet.curHP <= 0;
			}
		}
		#endregion
		#region buff
		public bool IsInvincible
		{
			get
			{
				return hasBuff(UnitState.Invincible);
			}
		}
		
		public bool IsStoneInv
		{
			get
			{
				return hasBuff(UnitState.StoneInv);
			}
		}
		
		public bool IsStone
		{
			get
			{
				return hasBuff(UnitState.Stone);
			}
		}
		
		public bool IsStrong
		{
			get
			{
				return hasBuff(UnitState.Strong);
			}
		}
		
		public bool IsRigidBody
		{
			get
			{
				return hasBuff(UnitState.RigidBody);
			}
		}
		
		public bool IsDizzi
		{
			get
			{
				return hasBuff(UnitState.Dizzi);
			}
		}
		
		public bool IsRage // be attacked, add buff, may update by constitution -> uselese
		{
			get
			{
				return hasBuff(UnitState.Rage);
			}
		}
		
		public bool IsClone
		{
			get
			{
				return hasBuff(UnitState.Clone);
			}
		}
		
		public bool IsReflection
		{
			get
			{
				return hasBuff(UnitState.Reflection);
			}
		}
		
		public bool IsCanAttack
		{
			get
			{
				if(IsDie)
					return false;
				if(IsDizzi)
					return false;
				if(IsStone)
					return false;
					
				return true;
			}
		}
		
		/// <summary>
		/// Invincible units can still be locked as targets (IsCanAttackLock) but are not hit;
		/// stone-invincible units can be neither.
		/// </summary>
		public bool IsCanAttacked
		{
			get
			{
				if(IsDie)
					return false;
				if(IsInvincible)
					return false;
				if(IsStoneInv)
					return false;
				return true;
			}
		}
		
		public bool IsCanAttackLock
		{
			get
			{
				if(IsDie)
					return false;
				if(IsStoneInv)
					return false;
				return true;
			}
		}
		
		public void setBaseAttr(UnitAttrSet attrSet)
		{
			// Cloned, so later changes to the caller's set do not reach this unit.
			m_baseAttrSet = attrSet.clone();
			m_attrChanged = true;
		}
		
		public void setBaseAttrByIndex(int index, int value)
		{
			m_baseAttrSet.setAttr(index, value);
			m_attrChanged = true;
		}
		
		public void setBaselevel(int level)
		{
			m_baseAttrSet.level = level;
			m_attrChanged = true;
		}
		
		public void setBaseAttrHP(int hp)
		{
			// Both sets are written because a rebuild keeps curHP from the final set; without that
			// the unit would not start at full health. HP is clamped to at least 1.
			m_baseAttrSet.maxHP = Mathf.Max(1, hp);
			m_baseAttrSet.curHP = m_baseAttrSet.maxHP;
			m_finalAttrSet.maxHP = m_baseAttrSet.maxHP;
			m_finalAttrSet.curHP = m_baseAttrSet.maxHP;
			m_attrChanged = true;
		}
		
		public void setBaseAttrPhyDam(int phyDam)
		{
			m_baseAttrSet.phyDam = phyDam;
			m_attrChanged = true;
		}
		
		public void setBaseAttrPhyDef(int phyDef)
		{
			m_baseAttrSet.phyDef = phyDef;
			m_attrChanged = true;
		}
		
		public void setBaseAttrHitRate(int hitRate)
		{
			m_baseAttrSet.hitRate = hitRate;
			m_attrChanged = true;
		}
		
		public void setBaseAttrAvoidRate(int avoidRate)
		{
			m_baseAttrSet.avoidRate = avoidRate;
			m_attrChanged = true;
		}
		
		public bool isCanAttackTarget(Unit target, float maxDis = 99999f)
		{
			if(!IsCanAttack)
				return false;
			// Equals(null) also catches a destroyed Unity object whose C# reference is still
			// non-null.
			if(target == null || target.Equals(null))
				return false;
			if(!target.gameObject.activeSelf)
				return false;
			if(!target.IsCanAttackLock)
				return false;
			// Every camp bit of the target must be attackable: a People unit may hit a Monster,
			// but never a Neutral or Drop target.
			if((m_canAttackCampTypeSet & target.m_campType) != target.m_campType)
				return false;
			if(Vector3.Distance(m_cachedTransform.localPosition, target.m_cachedTransform.localPosition) > maxDis)
				return false;
			return true;
		}
		#endregion
		#region bone_effect
		public void addBoneEffect(string effectName, string boneName = null, float lifeTime = -1, float offsetX = 0, float offsetY = 0, float offsetZ = 0, bool activeOnly = true)
		{
			// Inactive objects get no effect unless activeOnly is false.
			if(activeOnly && !gameObject.activeSelf)
				return;
			
			if(m_boneEffects == null)
				m_boneEffects = new CSList<BoneEffect>();
			
			Transform boneTrans;
			// An empty bone name attaches to the unit's root.
			if(string.IsNullOrEmpty(boneName))
				boneTrans = m_cachedTransform;
			else
				boneTrans = ConfigUtility.FindInChildren<Transform>(m_cachedTransform, boneName);
			
			// removeBoneEffect is called with this name and bone before the new instance is
			// spawned.
			removeBoneEffect(effectName, boneTrans, -1);
			
			Transform eftTrans = EffectMng.Instance.genEffect(effectName, Vector3.zero, Quaternion.identity, boneTrans, -1);
			if(eftTrans != null)
			{
				ConfigUtility.SetLayerRecursively(eftTrans.gameObject, gameObject.layer);
				// The offset is divided by the unit's local scale because the effect sits under
				// the scaled hierarchy: offsetY 1 at scale 2 becomes local 0.5, which is one world
				// unit.
				eftTrans.localPosition = ConfigUtility.DivideScale(new Vector3(offsetX, offsetY, offsetZ), m_cachedTransform.localScale);
				
				BoneEffect boneEffect = new BoneEffect();
				boneEffect.eftTrans = eftTrans;
				boneEffect.lifeTime = lifeTime;
				m_boneEffects.Add(boneEffect);
				
				// A lifetime of 0 or less leaves the effect in place until something removes it.
				if(lifeTime > 0)
				{
					ParticlePoolItem poolItem = eftTrans.GetComponent<ParticlePoolItem>();
					// The pool item gets the same lifetime as the removal coroutine.
					if(poolItem != null)
						poolItem.m_lifeTime = lifeTime;
					StartCoroutine(delayRemoveBoneEffect(effectName, boneTrans, boneEffect));
				}
			}
		}
		
		private IEnumerator delayRemoveBoneEffect(string effectName, Transform boneTrans, BoneEffect boneEffect)
		{
			// With lifeTime 3: wait 2.5 s, stop emission, wait 0.5 s, remove. With lifeTime 0.3,
			// emission stops at once and removal follows 0.3 s later.
			float fadeTime = boneEffect.lifeTime;
			if(fadeTime > 0.5f)
			{
				yield return new WaitForSeconds(fadeTime - 0.5f);
				fadeTime = 0.5f;
			}
			
			// Checked after each wait, because the effect may have been destroyed or invalidated
			// in the meantime.
			if(boneEffect.eftTrans == null || boneEffect.eftTrans.Equals(null))
				yield break;
			if(!boneEffect.valid)
				yield break;
			
			// stop emission, let particles fade out
			ParticleSystem[] ps = boneEffect.eftTrans.GetComponentsInChildren<ParticleSystem>();
			// Emission stops but live particles keep playing, so they fade instead of vanishing.
			foreach(ParticleSystem p in ps)
			{
				p.enableEmission = false;
			}
			
			yield return new WaitForSeconds(fadeTime);
			
			if(boneEffect.eftTrans == null || boneEffect.eftTrans.Equals(null))
				yield break;
			if(!boneEffect.valid)
				yield break;
			
			// The final removal passes 2f where addBoneEffect passed -1.
			removeBoneEffect(effectName, boneTrans, 2f);
		}
		
		public Transform getBoneByName(string boneName)
		{
			if(string.IsNullOrEmpty(boneName))
				return null;
			// "self" maps to the root and an empty name to null; any other name is searched among
			// the children.
			if(boneName == "self")
				return m_cachedTransform;
			return ConfigUtility.FindInChildren<Transform>(m_cachedTransform, boneName);
		}
		
		public Vector3 getBoneOffset(string boneName)
		{
			if(string.IsNullOrEmpty(boneName))
				return Vector3.zero;
			Transform bone = ConfigUtility.FindInChildren<Transform>(m_cachedTransform, boneName);
			if(bone != null)
				return bone.position - m_cachedTransform.position;
			return Vector3.zero;
		}
		#endregion
		#region bound
		public Vector3 BoundSize
		{
			get
			{
				// Local-space size for each collider type; without a collider everything is zero,
				// so Height reduces to m_fixHeight and Radius to 0.
				if(m_cacheCollider != null)
				{
					if(m_cacheCollider is BoxCollider)
						return (m_cacheCollider as BoxCollider).size;
					if(m_cacheCollider is SphereCollider)
					{
						SphereCollider sc = m_cacheCollider as SphereCollider;
						// A sphere reports its diameter on every axis; a capsule reports radius
						// and height without consulting its direction.
						return new Vector3(sc.radius * 2, sc.radius * 2, sc.radius * 2);
					}
					if(m_cacheCollider is CapsuleCollider)
					{
						CapsuleCollider cc = m_cacheCollider as CapsuleCollider;
						return new Vector3(cc.radius * 2, cc.height, cc.radius * 2);
					}
					// world bounds -> local size
					return ConfigUtility.DivideScale(m_cacheCollider.bounds.size, m_cachedTransform.localScale);
				}
				return Vector3.zero;
			}
		}
		
		public Vector3 BoundSizeScaled
		{
			get
			{
				return Vector3.Scale(BoundSize, m_cachedTransform.localScale);
			}
		}
		
		public float Height
		{
			get
			{
				// A box of height 2 at scale 1.5 with m_fixHeight 0.2 gives a height of 3.2.
				return BoundSizeScaled.y + m_fixHeight;
			}
		}
		
		public float Radius
		{
			get
			{
				return BoundSizeScaled.x * 0.5f;
			}
		}
		
		public float RadiusForward
		{
			get
			{
				return BoundSizeScaled.z * 0.5f;
			}
		}
		
		public float RadiusForwardFight
		{
			get
			{
				// Only a tenth of the depth is used, which lets isInSkillUseDis add a little reach
				// without adding the full half depth.
				return BoundSizeScaled.z * 0.1f;
			}
		}
		#endregion
		#region buff_state
		public UnitState BuffStateSet
		{
			get
			{
				return m_buffStateSet;
			}
		}
		
		public Buff addBuff(UnitState buff_state, int value = 0, float duration = -1f, float damageGap = -1, 
			Buff.AttrAdditionFun attrFun = null, Buff.DamageFun damFun = null, Buff.BuffFinishFun finishFun = null)
		{
			// Normal means "no buff", so it is never stored.
			if(buff_state == UnitState.Normal)
				return null;
			
			// Bits and the dirty flag are set before the search, so they are set on every return
			// path, even when the existing buff is kept unchanged.
			m_buffStateSet |= buff_state;
			m_attrChanged = true;
			
			// test exist buff & try update
			for(int i=0, imax=m_listBuff.Count; i<imax; ++i)
			{
				Buff buff = m_listBuff[i];
				// Because the list is sorted by state, a match is found before any larger state;
				// the insert branch runs only when this state is absent.
				if(buff_state == buff.m_state) // the same buff state
				{
					// Replacement rules: an existing 5 is replaced by 8, and also by -3 (a
					// negative replaces a positive). With equal values a finite buff is refreshed
					// when the new duration is infinite or longer than what remains. Otherwise the
					// existing buff is returned untouched.
					if(value > buff.m_value) // >0 only
					{
						buff.m_value = value;
						buff.setDuration(duration);
						buff.m_attrAdditionFun = attrFun;
						buff.m_damageFun = damFun;
						buff.m_finishFun = finishFun;
						buff.m_damageGap = damageGap;
						
						return buff;
					}
					else if(value < 0 && buff.m_value > 0)
					{
						buff.m_value = value;
						buff.setDuration(duration);
						buff.m_attrAdditionFun = attrFun;
						buff.m_damageFun = damFun;
						buff.m_finishFun = finishFun;
						buff.m_damageGap = damageGap;
						
						return buff;
					}
					else if(value == buff.m_value)
					{
						// An infinite buff of equal value is never shortened by a finite one.
						if(buff.RemainTime < 0) // infinity buff
							return buff;
						
						if(duration < 0 || buff.RemainTime < duration)
						{
							buff.m_value = value;
							buff.setDuration(duration);
							buff.m_attrAdditionFun = attrFun;
							buff.m_damageFun = damFun;
							buff.m_finishFun = finishFun;
							buff.m_damageGap = damageGap;
							return buff;
						}
					}
					
					return buff; // current buff is more strong than this
				}
				else if(buff_state < buff.m_state)
				{
					buff = new Buff(buff_state, value, duration, damageGap, attrFun, damFun, finishFun);
					// Inserting before the first larger state keeps the list ascending.
					m_listBuff.Insert(i, buff); // like: stone > strong, we add stones before strong,so stone will get effect first always
					return buff;
				}
			}
			
			// Reached only when no stored state is larger, so duplicates never form.
			Buff newBuff = new Buff(buff_state, value, duration, damageGap, attrFun, damFun, finishFun);
			m_listBuff.Add(newBuff); // push to end
			return newBuff;
		}
		
		public void removeBuff(UnitState buff_state)
		{
			// Walks backwards so RemoveAt does not shift entries still to be visited. A mask may
			// name several states: asking for Stone|Dizzi with both present removes two entries,
			// then returns once no requested bit remains.
			for(int i=m_listBuff.Count-1; i>=0; --i)
			{
				Buff buff = m_listBuff[i];
				if((buff_state & buff.m_state) != 0)
				{
					m_listBuff.RemoveAt(i);
					m_buffStateSet &= ~buff.m_state;
					m_attrChanged = true;
					
					buff_state &= ~buff.m_state;
					if(buff_state == UnitState.Normal)
						return;
				}
			}
		}
		
		/// <summary>
		/// Scans the list rather than m_buffStateSet; a mask matches when any stored buff shares a
		/// bit with it.
		/// </summary>
		public bool hasBuff(UnitState buff_state)
		{
			for(int i=0, imax=m_listBuff.Count; i<imax; ++i)
			{
				Buff buff = m_listBuff[i];
				if((buff_state & buff.m_state) != 0)
				{
					return true;
				}
			}
			
			return false;
		}
		
		public float getBuffProcess(UnitState buff_state) // if no buff or infinity buff, return 0 else process (0~1)
		{
			float process = -1;
			
			for(int i=0, imax=m_listBuff.Count; i<imax; ++i)
			{
				Buff buff = m_listBuff[i];
				if((buff_state & buff.m_state) != 0)
				{
					// Two matching buffs at 0.3 and 0.7 report 0.3.
					if(process<0 || process > buff.Process)
						process = buff.Process; // remain time fastest buff
				}
			}
			
			return process < 0 ? 0 : process;
		}
		
		private void updateBuffs()
		{
			// Backward iteration keeps RemoveAt safe. A finish callback runs after its buff is
			// removed and its bit cleared, so it sees the unit without that state.
			for(int i=m_listBuff.Count-1; i>=0; --i)
			{
				Buff buff = m_listBuff[i];
				
				// An IgnoreCollide buff stores a skill index as its value and ends as soon as the
				// current skill differs, including when no skill is running.
				if( buff.IsFinish
					||(buff.m_state==UnitState.IgnoreCollide && buff.m_value!=(int)m_curSkillIndex )
					)
				{
					m_listBuff.RemoveAt(i);
					m_buffStateSet &= ~buff.m_state;
					m_attrChanged = true; // update attr
					
					if(buff.m_finishFun!=null) // final fun
					{
						buff.m_finishFun(buff, this);
					}
					
					// updateMove forces NoObstacleAvoidance while the buff lasts; this restores
					// the type callers last set.
					if(buff.m_state==UnitState.IgnoreCollide)
						NavAvoidanceType = m_navAvoidanceType; // restore nav-avoid type
				}
				else if(buff.m_damageGap > 0)
				{
					// Ticks run on Utility.curTime, once per m_damageGap seconds.
					if(Utility.curTime - buff.m_lastDamageTime >= buff.m_damageGap)
					{
						// Dead units skip the tick without updating its timestamp.
						if(IsDie) // buff will clear when die
							continue;
						
						buff.m_lastDamageTime = Utility.curTime;
						
						if(buff.m_damageFun!=null)
						{
							buff.m_damageFun(buff, this);
						}
						else // use cs script fun
						{
							// Without a C# damage function, the script function name is the state
							// name plus "Dam".
							MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSBuff", buff.m_state.ToString()+"Dam", buff, this);
						}
						
					}
				}
			} // end foreach buffs
		}
		#endregion
		#region camp
		public CampType m_canAttackCampTypeSet
		{
			get
			{
				// Attackable camps are the low 16 bits minus the unit's own camp, Neutral and
				// Drop.
				return (CampType)(0xffff & ~((int)m_campType | (int)CampType.Neutral | (int)CampType.Drop));
			}
		}
		
		public Color CampColor
		{
			get
			{
				// People and People2 have fixed colors; other camps are red only for a Monster
				// with an attacker hook, yellow otherwise.
				if(m_campType == CampType.People)
					return Color.green;
				if(m_campType == CampType.People2)
					return Color.red;
				if(IsAttacker)
					return (m_campType == CampType.Monster) ? Color.red : Color.yellow;
				return Color.yellow;
			}
		}
		
		public void changeCamp(CampType type)
		{
			// Camp changes go through UnitMng.
			UnitMng.Instance.changeUnitCamp(this, type);
		}
		#endregion
		#region render
		public bool EnableRenders
		{
			get
			{
				return m_enableRenders;
			}
			set
			{
				// Applied only on a change; it covers every renderer in the children, particle
				// renderers included.
				if(m_enableRenders != value)
				{
					m_enableRenders = value;
					UnityEngine.Renderer[] rs = GetComponentsInChildren<UnityEngine.Renderer>();
					foreach(UnityEngine.Renderer r in rs)
					{
						r.enabled = m_enableRenders;
					}
				}
			}
		}
		
		public bool EnableParticles
		{
			get
			{
				return m_enableParticles;
			}
			set
			{
				if(m_enableParticles != value)
				{
					m_enableParticles = value;
					// Hides particle systems by disabling their renderers; emission itself is
					// untouched.
					ParticleSystem[] ps = GetComponentsInChildren<ParticleSystem>();
					foreach(ParticleSystem p in ps)
					{
						p.renderer.enabled = m_enableParticles;
					}
				}
			}
		}
		#endregion
		#region ghost
		public bool GhostEnable
		{
			get
			{
				// Ghosts need a SkinnedMeshRenderer on this object because each one is a baked
				// copy of it.
				return m_ghosts != null && SMRender != null;
			}
			set
			{
				if(value)
				{
					// Slots stay empty until updateGhost fills them.
					if(m_ghosts == null && SMRender != null)
						m_ghosts = new Ghost[GhostCount];
				}
				else
				{
					// Turning ghosts off destroys every ghost object, mesh and material copy.
					clearGhost();
					m_ghosts = null;
				}
			}
		}
		
		public SkillIndex GhostBySkill 
		{
			get
			{
				return m_ghostSkill;
			}
			set
			{
				m_ghostSkill = value;
				// Binding a skill also turns ghosts on; updateGhost turns them off once that skill
				// stops being the current one.
				if(m_ghostSkill != SkillIndex.None)
				{
					GhostEnable = true;
				}
			}
		}

		private void clearGhost()
		{
			if(m_ghosts == null)
				return;
				
			for(int i=0,imax=m_ghosts.Length; i<imax; ++i)
			{
				Ghost g = m_ghosts[i];
				if(g == null)
					continue;
				if(g.mesh != null)
					Object.Destroy(g.mesh);
				if(g.materials != null)
					for(int j=0, jmax=g.materials.Length; j<jmax; ++j)
					{
						Material mtl = g.materials[j];
						if(mtl != null)
							Object.Destroy(mtl);
					}
				if(g.go != null && !g.go.Equals(null))
					Object.Destroy(g.go);
				m_ghosts[i] = null;
			}
		}
		
		private void updateGhost()
		{
			// Ghosts bound to a skill end as soon as the current skill changes, and the binding is
			// dropped.
			if(m_ghostSkill != SkillIndex.None && m_curSkillIndex != m_ghostSkill)
			{
				GhostEnable = false; // clear ghost
				m_ghostSkill = SkillIndex.None;
			}
				
				
			if(!GhostEnable)
				return;
			
			// update alpha
			for(int i=0,imax=m_ghosts.Length; i<imax; ++i)
			{
				Ghost g = m_ghosts[i];
				if(g == null)
					continue;
				
				// A ghost older than 2 s has faded to alpha 0 (the fade lasts 1 s), so it is
				// deactivated instead of updated.
				if(Time.time - g.startTime > 2f)
				{
					// ignore update alpha, must be 0
					if(g.go.activeSelf)
						g.go.SetActive(false);
					continue;
				}
				
				float alpha = g.alpha;
				if(g.materials != null)
				{
					for(int j=0, jmax=g.materials.Length; j<jmax; ++j)
					{
						Material mtl = g.materials[j];
						if(mtl != null)
							mtl.SetFloat("_Alpha", alpha);
					}
				}
			}
				
				
			int hashIdle = m_defaultIdleMotionHash;
			int hashCurMotion = getCurMotionHash();
			// No new ghosts spawn while the default idle plays.
			if(hashCurMotion == hashIdle)
				return;
				
			// At most one spawn per 0.1 s: at 60 fps a moving unit spawns about every 6 frames.
			if(Time.time - m_lastGhostTime < GhostGap)
				return;
			
			m_lastGhostTime = Time.time;
				
			// gen ghost
			Ghost ghost = m_ghosts[m_curGhostIndex];
			// Slots are built on first use, with copies of the renderer's shared materials
			// switched to a transparent unlit shader.
			if(ghost == null)
			{
				ghost = new Ghost();
				m_ghosts[m_curGhostIndex] = ghost;
				
				ghost.go = new GameObject(name+"_ghost_"+m_curGhostIndex);
				ghost.trans = ghost.go.transform;
				
				MeshFilter mf = ghost.go.AddComponent<MeshFilter>();
				ghost.mesh = new Mesh();
				mf.mesh = ghost.mesh;
				
				MeshRenderer mr = ghost.go.AddComponent<MeshRenderer>();
				ghost.materials = new Material[SMRender.sharedMaterials.Length];
				Shader ghostShader = Shader.Find("Custom/Transparent/NoLight");
				for(int i=0, imax=ghost.materials.Length; i<imax; ++i)
				{
					ghost.materials[i] = new Material(SMRender.sharedMaterials[i]);
					ghost.materials[i].shader = ghostShader;
				}
				mr.materials = ghost.materials;
			}
			if(!ghost.go.activeSelf)
				ghost.go.SetActive(true);
				
			// The index moves on before baking, so the slot after this one is the next to be
			// overwritten.
			++m_curGhostIndex;
			if(m_curGhostIndex >= m_ghosts.Length)
				m_curGhostIndex = 0;
			
			// BakeMesh captures the current skinned pose, and the ghost takes the unit's world
			// position, rotation and local scale.
			SMRender.BakeMesh(ghost.mesh);
			ghost.trans.position = m_cachedTransform.position;
			ghost.trans.rotation = m_cachedTransform.rotation;
			ghost.trans.localScale = m_cachedTransform.localScale;
			ghost.startTime = Time.time;
			
			// refresh alpha
			for(int i=0, imax=ghost.materials.Length; i<imax; ++i)
			{
				Material mtl = ghost.materials[i];
				if(mtl != null)
					mtl.SetFloat("_Alpha", 1f);
			}
		}
		#endregion
		#region gui
		public Vector2 getHeadScreen2DPos()
		{
			// Head position is the root plus Height; the half-locale shift moves the origin from
			// the corner to the middle.
			Vector2 ret = ConfigUtility.GetScreenPosition( 
									m_cachedTransform.position + new Vector3(0, Height, 0), 
									SceneCamera.Instance.ValidCamera,
									true)
									;
			// for locale scale = (1,1,1)
			ret.x -= SceneLocale.DefaultLocaleWidth * 0.5f;
			ret.y -= SceneLocale.DefaultLocaleHeight * 0.5f;
			
			return ret;
		} // end of method
		
		public Vector2 getBodyScreen2DPos()
		{
			Vector2 ret = ConfigUtility.GetScreenPosition( 
									m_cachedTransform.position + new Vector3(0, Height*0.5f, 0),
									SceneCamera.Instance.ValidCamera,
									true);
			
			// for locale scale = (1,1,1)
			ret.x -= SceneLocale.DefaultLocaleWidth * 0.5f;
			ret.y -= SceneLocale.DefaultLocaleHeight * 0.5f;
			
			return ret;
		} // end of method
		
		public Vector2 getFootScreen2DPos()
		{
			Vector2 ret = ConfigUtility.GetScreenPosition(	
									m_cachedTransform.position,
									SceneCamera.Instance.ValidCamera,
									true);
			
			// for locale scale = (1,1,1)
			ret.x -= SceneLocale.DefaultLocaleWidth * 0.5f;
			ret.y -= SceneLocale.DefaultLocaleHeight * 0.5f;
			
			return ret;
		} // end of method
		
		public FloatTextArgs guiRecoverHPFloatText(int v)
		{
			// A heal of zero shows nothing; negative values are shown by magnitude.
			if(v==0)
				return null;
			
			return IBaseUI<UIFloatMng>.Instance.genFightNum(Mathf.Abs(v)+"", 
											48, getBodyScreen2DPos(), 
											new Color(0.3f, 1, 0), 
											Color.white, 
											0);
		}
		
		public FloatTextArgs guiDamageHPFloatText(int v, int appendV)
		{
			if(v == 0 && appendV == 0)
				return null;
			
			// appendV is shown as its own smaller number 32 units lower, and the main number shows
			// the rest: v 100 with appendV 30 shows 30 and 70.
			if(appendV > 0)
			{
				Vector2 append2DPos = getBodyScreen2DPos();
				append2DPos.y-=32;
				IBaseUI<UIFloatMng>.Instance.genFightNum("克制"+appendV+"", 
											32, append2DPos,  
											new Color(1, 0.2f, 0), 
											new Color(1, 0.5f, 0), 
											m_hashCode);
				v-=appendV;
			}
			
			// People units get smaller red numbers; other camps get larger yellow ones.
			if(m_campType == CampType.People)
				return IBaseUI<UIFloatMng>.Instance.genFightNum((v)+"", 
											32, getBodyScreen2DPos(), 
											Color.red, 
											new Color(1, 0.5f, 0), 
											m_hashCode);
			else
				return IBaseUI<UIFloatMng>.Instance.genFightNum((v)+"", 
											48, getBodyScreen2DPos(), 
											new Color(1,1,0.36f), 
											new Color(1f,1,0.62f), 
											m_hashCode);
		}
		
		public FloatTextArgs guiCritDamageHPFloatText(int v, int appendV)
		{
			if(v == 0 && appendV == 0)
				return null;
			
			// Same split as normal damage, with a fixed text prefix and larger fonts.
			if(appendV > 0)
			{
				Vector2 append2DPos = getBodyScreen2DPos();
				append2DPos.y-=32;
				IBaseUI<UIFloatMng>.Instance.genFightNum("克制"+appendV+"", 
											32, append2DPos,  
											new Color(1, 0.2f, 0), 
											new Color(1, 0.5f, 0), 
											m_hashCode);
				v-=appendV;
			}
			
			if(m_campType == CampType.People)
				return IBaseUI<UIFloatMng>.Instance.genFightNum("暴击"+v, 
											52, getBodyScreen2DPos(), 
											new Color(1, 0.2f, 0), 
											new Color(1, 0.5f, 0), 
											m_hashCode);
			else
				return IBaseUI<UIFloatMng>.Instance.genFightNum("暴击"+v, 
											64, getBodyScreen2DPos(), 
											new Color(1,0.6f,0), 
											new Color(1,1,0.5f), 
											m_hashCode);
		}
		
		public FloatTextArgs guiMissFloatText()
		{
			return IBaseUI<UIFloatMng>.Instance.genFightNum("MISS", 
										48, getBodyScreen2DPos(), 
										new Color(0.9f, 0.9f, 0.9f), 
										new Color(0.6f, 0.6f, 0.6f), 
										0);
		}
		
		public FloatTextArgs guiHeadTalk(string talk)
		{
			// Uses GetHashCode directly, the same value as m_hashCode.
			return IBaseUI<UIFloatMng>.Instance.genHeadTalk(talk, getHeadScreen2DPos(), this.GetHashCode());
		}
		
		private void updateGUI()
		{
			// Inactive, dead or stone-invincible units, or units showing neither HP nor name, lose
			// all widgets.
			if(!gameObject.activeSelf ||
				IsDie ||
				IsStoneInv ||
				(!m_guiShowHP && !m_guiShowName))
			{
				clearGUI();
				return;
			}
			
			Vector2 pos = getHeadScreen2DPos();
			
			if(m_guiShowHP)
			{
				// lazy create
				if(m_guiBarHP == null)
				{
					m_guiBarHP = IBaseUI<UIFloatMng>.Instance.genUnitBarHP();
					// The armor sprite is chosen once when the bar is created, so later armor type
					// changes leave an existing bar as it is.
					Transform armorTrans = m_guiBarHP.cachedTransform.FindChild("ArmorFlag"); 
					if(armorTrans != null)
					{
						UISprite armorSprite = armorTrans.GetComponent<UISprite>();
						if(armorSprite != null)
						{
							switch(m_armorType)
							{
							case UnitArmorType.Light: armorSprite.spriteName = "armor_light"; break;
							case UnitArmorType.Mid: armorSprite.spriteName = "armor_mid"; break;
							case UnitArmorType.Heavy: armorSprite.spriteName = "armor_heavy"; break;
							case UnitArmorType.Wall: armorSprite.spriteName = "armor_wall"; break;
							case UnitArmorType.Hero: armorSprite.spriteName = "armor_hero"; break;
							case UnitArmorType.DevilBlue: armorSprite.spriteName = "armor_devilBlue"; break;
							case UnitArmorType.DevilPurple: armorSprite.spriteName = "armor_devilPurple"; break;
							case UnitArmorType.DevilOrange: armorSprite.spriteName = "armor_devilOrange"; break;
							default : armorSprite.spriteName = string.Empty; break;
							}
						}
					}
				}
					
				m_guiBarHP.cachedTransform.localPosition = pos;
				// Reading FinalAttrSet here may trigger an attribute rebuild.
				m_guiBarHP.value = ((float)FinalAttrSet.curHP) / FinalAttrSet.maxHP;
				m_guiBarHP.foregroundWidget.color = CampColor;
				
				// Widgets stack upward: HP bar at the head, name 20 higher, title 24 above the
				// name.
				pos.y +=  20; // next
			}
			else if(m_guiBarHP != null)
			{
				IBaseUI<UIFloatMng>.Instance.removeUnitBarHP(m_guiBarHP);
				m_guiBarHP = null;
			}
			
			
			if(m_guiShowName)
			{
				// lazy create
				if(m_guiLableName == null)
				{
					m_guiLableName = IBaseUI<UIFloatMng>.Instance.genUnitName();
					// The label takes the GameObject name at creation and is not refreshed.
					m_guiLableName.text = this.gameObject.name;
				}
					
				m_guiLableName.cachedTransform.localPosition = pos;
				pos.y += 24; // next
			}
			else if(m_guiLableName != null)
			{
				IBaseUI<UIFloatMng>.Instance.removeUnitName(m_guiLableName);
				m_guiLableName = null;
			}
			
			if(!string.IsNullOrEmpty(m_title))
			{
				// lazy create
				if(m_guiImgTitle == null)
				{
					m_guiImgTitle = IBaseUI<UIFloatMng>.Instance.genUnitTitle();
				}
					
				// MakePixelPerfect runs only when the sprite actually changes.
				if(m_guiImgTitle.spriteName != m_title)
				{
					m_guiImgTitle.spriteName = m_title;
					m_guiImgTitle.MakePixelPerfect();
				}
				m_guiImgTitle.cachedTransform.localPosition = pos;
			}
			else if(m_guiImgTitle != null)
			{
				IBaseUI<UIFloatMng>.Instance.removeUnitTitle(m_guiImgTitle);
				m_guiImgTitle = null;
			}
		}
		
		private void clearGUI()
		{
			// Each widget is released only while UIFloatMng exists; otherwise its reference is
			// kept.
			if(m_guiBarHP != null && IBaseUI<UIFloatMng>.HasInstance)
			{
				IBaseUI<UIFloatMng>.Instance.removeUnitBarHP(m_guiBarHP);
				m_guiBarHP = null;
			}
					
			if(m_guiLableName != null && IBaseUI<UIFloatMng>.HasInstance)
			{
				IBaseUI<UIFloatMng>.Instance.removeUnitName(m_guiLableName);
				m_guiLableName = null;
			}
					
			if(m_guiImgTitle != null && IBaseUI<UIFloatMng>.HasInstance)	
			{
				IBaseUI<UIFloatMng>.Instance.removeUnitTitle(m_guiImgTitle);
				m_guiImgTitle = null;
			}
		}
		#endregion
		#region damage
		public void reCollectMaterials()
		{
			m_listLightnessMaterial.Clear();
			m_listLightnessPowerOri.Clear();
			m_listLightnesShaderOri.Clear();
		
			// Renderer.materials gives this renderer its own material instances, so lightness
			// changes affect only this unit.
			Renderer[] rs = gameObject.GetComponentsInChildren<Renderer>();
			for(int i=0, imax=rs.Length; i<imax; ++i)
			{
				Renderer r = rs[i];
				// Particle renderers are skipped, as are materials using the ParticleAddSmooth
				// shader even if they expose _Lightness.
				if(r is ParticleSystemRenderer)
					continue;
					
				for(int j=0, jmax=r.materials.Length; j<jmax; ++j)
				{
					Material mtl = r.materials[j];
					if(mtl.shader==null)
						continue;
					// test lightness enable
					if(mtl.HasProperty("_Lightness") && !mtl.shader.name.Equals("Custom/ParticleAddSmooth"))
					{
						m_listLightnessMaterial.Add(mtl);
						m_listLightnessPowerOri.Add(mtl.GetFloat("_Lightness"));
						m_listLightnesShaderOri.Add(mtl.shader);
					}
				}
			}
		}
		
		public void playAttackedMaterialAni()
		{
			// Starts only when no flash is running, so hits during the 0.3 s flash do not restart
			// it.
			if(m_attackedMaterialAniTime < 0)
				m_attackedMaterialAniTime = Time.time;
		}
		
		public void setLightness(float lightness, bool doOriLightness=true)
		{
			if(m_listLightnessMaterial.Count == 0)
				reCollectMaterials();
				
			for(int i=0, imax=m_listLightnessMaterial.Count; i<imax; ++i)
			{
				Material mtl = m_listLightnessMaterial[i];
				mtl.SetFloat("_Lightness", lightness);
				
				// With doOriLightness false the value also becomes the stored original, so it
				// survives the end of a flash and revertOriLightness.
				if(!doOriLightness)
					m_listLightnessPowerOri[i] = lightness;
			}
		}
		
		public float getLightness()
		{
			if(m_listLightnessMaterial.Count == 0)
				reCollectMaterials();
				
			if(m_listLightnessMaterial.Count > 0)
				return m_listLightnessPowerOri[0];
			
			return 1f;
		}
		
		public void revertOriLightness()
		{
			for(int i=0, imax=m_listLightnessMaterial.Count; i<imax; ++i)
			{
				m_listLightnessMaterial[i].SetFloat("_Lightness", m_listLightnessPowerOri[i]);
			}
		}
		
		public void setLightnessShader(string shaderName)
		{
			if(m_listLightnessMaterial.Count == 0)
				reCollectMaterials();
				
			// One shader lookup is applied to all collected materials; revertOriLightnessShader
			// restores each stored original.
			Shader shader = Shader.Find(shaderName);
			for(int i=0, imax=m_listLightnessMaterial.Count; i<imax; ++i)
			{
				Material mtl = m_listLightnessMaterial[i];
				mtl.shader = shader;
			}
		}
		
		public string getLightnessShader()
		{
			if(m_listLightnessMaterial.Count == 0)
				reCollectMaterials();
			
			if(m_listLightnessMaterial.Count > 0)
			{
				Material mtl = m_listLightnessMaterial[0];
				if(mtl.shader != null)
					return mtl.shader.name;
			}
			
			// Fallback name when no collected material has a shader.
			return "Custom/RimOutline";
		}
		
		public void revertOriLightnessShader()
		{
			for(int i=0, imax=m_listLightnessMaterial.Count; i<imax; ++i)
			{
				m_listLightnessMaterial[i].shader = m_listLightnesShaderOri[i];
			}
		}

		private void updateMaterial()
		{
			if(m_attackedMaterialAniTime > 0)
			{
				// t is elapsed time over 0.3 s: 0.15 s into the flash gives t = 0.5.
				float t = (Time.time - m_attackedMaterialAniTime) / LightnessAniTime;
				if(t >= 1)
				{
					// Ending restores each material's stored original and marks the flash as idle.
					m_attackedMaterialAniTime = -1;
					for(int i=0, imax=m_listLightnessMaterial.Count; i<imax; ++i)
					{
						Material mtl = m_listLightnessMaterial[i];
						mtl.SetFloat("_Lightness", m_listLightnessPowerOri[i]);
					}
				}
				else
				{
					for(int i=0, imax=m_listLightnessMaterial.Count; i<imax; ++i)
					{
						Material mtl = m_listLightnessMaterial[i];
						// The eased value is the same for every material.
						float power = iTween.easeValue(LightnessAniEaseType, LightnessAniMinPower, LightnessAniMaxPower, t);
						mtl.SetFloat("_Lightness", power);
					}	
				}
			}
		}
		#endregion
		#region move
		public float CurMoveSpeed
		{
			get
			{
				// Without an agent the speed reads 0, so moveForwardOneFrame and moveBackOneFrame
				// do not move the unit.
				if(m_navMeshAgent != null)
					return m_navMeshAgent.speed;
				return 0;
			}
			set
			{
				if(m_navMeshAgent!=null && m_navMeshAgent.speed != value)
				{
					m_navMeshAgent.speed = value;
				}
			}
		}
		
		public float CurAngularSpeed
		{
			get
			{
				if(m_navMeshAgent != null)
					return m_navMeshAgent.angularSpeed;
				return m_originalAngularSP;
			}
			set
			{
				if(m_navMeshAgent!=null && m_navMeshAgent.angularSpeed != value)
				{
					m_navMeshAgent.angularSpeed = value;
				}
				
				// Stored even without an agent, so NavEnable applies it when it creates one.
				m_originalAngularSP = value;
			}
		}
		
		public float CurMoveSpeedScale // depend on m_originalMoveSP
		{
			get
			{
				// Agent speed 6 with m_originalMoveSP 5 at scale 1.2 gives 6 / 5 / 1.2 = 1.0, used
				// as the move animation speed.
				return (CurMoveSpeed / m_originalMoveSP) / m_cachedTransform.localScale.x; // change m_navMeshAgent.speed with scale
			}
		}
		
		public bool NavEnable
		{
			get
			{
				if(m_navMeshAgent == null)
					return false;
					
				// A disabled agent or an inactive object counts as no navigation.
				if(!m_navMeshAgent.enabled)
					return false;
				
				// https://answers.unity3d.com/questions/40579/checking-if-navmeshagent-is-on-a-navmesh.html
				if(!gameObject.activeInHierarchy)
					return false;
				return true;
			}
			set
			{
				if(value)
				{
					if(m_navMeshAgent == null)
					{
						NavMeshHit hit;
						Vector3 pos = m_cachedTransform.position;
						// Samples with radii 1, 2, 4 up to 512; the first hit snaps the unit onto
						// the mesh and adds the agent. With no hit in ten tries no agent is added
						// and NavEnable stays false.
						for(int i=0; i<10; ++i) // ring expanded: 1m, 2m, 4m, 8m ...
						{
							if (NavMesh.SamplePosition(pos, out hit, (1 << i), 1)) // find first point in the ring
							{
								m_cachedTransform.position = hit.position;
						        m_navMeshAgent = gameObject.AddComponent<NavMeshAgent>();
						        
						        m_navMeshAgent.speed = m_originalMoveSP;
						        m_navMeshAgent.angularSpeed = m_originalAngularSP;
						        m_navMeshAgent.acceleration = MaxAcceleration;
						        
						        m_navMeshAgent.stoppingDistance = 0.1f;
						        // Agent height and radius come from the unscaled bound size.
						        m_navMeshAgent.height = BoundSize.y + m_fixHeight; // change locale scale will changed NavMeshAgent.height
						        m_navMeshAgent.radius = BoundSize.x * 0.5f;
						        m_navMeshAgent.baseOffset = 0;
						        m_navMeshAgent.obstacleAvoidanceType = m_navAvoidanceType;
						        
						        break;
							}
						}
					}
			        else
			        	m_navMeshAgent.enabled = true;
				}
				else if(m_navMeshAgent != null)
				{
					m_navMeshAgent.enabled = false;
				}
			}
		}
		
		
		public bool IsNavMoving
		{
			get
			{
				return m_bNavMoving;
			}
		}
		
		public float NavRadius
		{
			get
			{
				if(m_navMeshAgent != null)
					return m_navMeshAgent.radius;
				return 0;
			}
			set
			{
				if(m_navMeshAgent != null && m_navMeshAgent.radius != value)
					m_navMeshAgent.radius = value;
			}
		}
		
		public ObstacleAvoidanceType NavAvoidanceType
		{
			get
			{
				if(m_navMeshAgent!=null)
					return m_navMeshAgent.obstacleAvoidanceType;
				return m_navAvoidanceType;
			}
			set
			{
				if(m_navMeshAgent!=null && m_navMeshAgent.obstacleAvoidanceType != value)
					m_navMeshAgent.obstacleAvoidanceType = value;
				m_navAvoidanceType = value;
			}
		}

		public int NavAvoidancePriority
		{
			get
			{
				if(m_navMeshAgent!=null)
					return m_navMeshAgent.avoidancePriority;
				return 0;
			}
			set
			{
				if(m_navMeshAgent!=null && m_navMeshAgent.avoidancePriority != value)
					m_navMeshAgent.avoidancePriority = value;
			}
		}

		public bool IsHitBacking
		{
			get
			{
				return m_hitBackRemainDis > 0;
			}
		}
		
		public void faceBack()
		{
			// reset
			m_bDoingFace = true;
			m_destFaceAngle = Quaternion.LookRotation(-m_cachedTransform.forward).eulerAngles.y; 
		}
		
		public void faceLeft()
		{
			// reset
			m_bDoingFace = true;
			m_destFaceAngle = Quaternion.LookRotation(-m_cachedTransform.right).eulerAngles.y; 
		}
		
		public void faceRight()
		{
			// reset
			m_bDoingFace = true;
			m_destFaceAngle = Quaternion.LookRotation(m_cachedTransform.right).eulerAngles.y; 
		}
		
		public void faceTo(Vector3 pos)
		{
			Vector3 srcPos = m_cachedTransform.localPosition;
			if(srcPos.Equals(pos))
				return;
				
			m_bDoingFace = true;
			m_destFaceAngle = Quaternion.LookRotation( (pos - srcPos).normalized ).eulerAngles.y;
		}

		public void faceToDir(Vector3 pos)
		{
			if(pos == Vector3.zero)
				return;
			m_bDoingFace = true;
			m_destFaceAngle = Quaternion.LookRotation( pos ).eulerAngles.y;
		}
		
		public void setFaceAngle(float angle)
		{
			m_cachedTransform.rotation = Quaternion.Euler(0, angle, 0);
		}
		
		/// <summary>
		/// With resetNav and navigation active, the agent is stopped and disabled around the move,
		/// so the unit jumps to dest without pathing there.
		/// </summary>
		public void setPosition(Vector3 dest, bool resetNav = true)
		{
			if(resetNav && NavEnable)
			{
				// remove navagent
				m_navMeshAgent.Stop(); 
				m_navMeshAgent.enabled = false;
				
				// change pos
				m_cachedTransform.position = dest;
				
				// add navagent
				m_navMeshAgent.enabled = true;
			}
			else
			{
				m_cachedTransform.position = dest;	
			}
		}
		
		public void moveForwardOneFrame()
		{
			// Moves along the facing direction by one frame of CurMoveSpeed, ignoring the navmesh.
			m_cachedTransform.position += m_cachedTransform.forward.normalized * CurMoveSpeed * Time.deltaTime;
		}
		
		public void moveBackOneFrame()
		{
			m_cachedTransform.position -= m_cachedTransform.forward.normalized * CurMoveSpeed * Time.deltaTime;
		}
		
		public void moveTo(Vector3 dest)
		{
			// With navigation the move starts only if the move motion is accepted; without it, a
			// unit with positive base speed jumps straight to dest.
			if(NavEnable)
			{
				if(m_animator != null)
				{
					// The move animation runs at CurMoveSpeedScale; if it is refused, the unit
					// only turns toward dest when turning is allowed.
					if(changeMotion(m_defaultMoveMotionHash, CurMoveSpeedScale))
					{
						m_bNavMoving = true;
						m_curNavDestPos = dest;
					}
					else
					{ // can not change motion, judge face enable
						if( isChangeFaceEnable(true) )
							faceTo(dest);
					}
				}
				else // no motion
				{
					// Without an animator there is no motion gate, so the move always starts.
					m_bNavMoving = true;
					m_curNavDestPos = dest;
				}
			}
			else if(m_originalMoveSP > float.Epsilon)
			{
				// direct move
				m_cachedTransform.position = dest;
			}
		}
		
		public void moveOffset(Vector3 offset)
		{
			moveTo(m_cachedTransform.position + offset);
		}
		
		// dest:移动目的地; linker 排除碰撞测试的对象
		public bool moveToWithCheck(Vector3 dest, Unit linker = null)
		{
			/***************************************
			 * https://en.wikipedia.org/wiki/Vector_notation
			 * https://en.wikipedia.org/wiki/Hesse_normal_form#Euclidean_space
			 * https://en.wikipedia.org/wiki/Distance_from_a_point_to_a_line#Formulas
			 */
			// 直线方程 = a * x + b * z + c -> ax + by + cz= 0 (map to left hand is : z - >y) -> c=-ax-bz
			Vector3 srcPos = m_cachedTransform.localPosition;
			CampType campType = (CampType)(
				(int)CampType.People | (int)CampType.Monster | (int)CampType.Camp | (int)CampType.Html
				);
			
			// Line through source and dest in the xz plane. Source (0,0,0) and dest (10,0,0) give
			// a = 0, b = 10, c = 0; a unit at (5,0,2) is then |10 × 2| / 10 = 2 from the line.
			float a = (srcPos.z - dest.z);
			float b = -(srcPos.x - dest.x);
			float c = - dest.x * a - dest.z * b;
			
			// Identical x and z give no line, so the move is refused.
			if(a==0 && b==0) // same x & z, no line
				return false;
			
			float disFix = 1f / Mathf.Sqrt(a * a + b * b);
			// Clearance required is 30 % of this unit's radius.
			float lineW = Radius * 0.3f;
			float moveDis = Vector3.Distance(srcPos, dest);
			
			// query units
			Vector3 collectPos = Vector3.Lerp(srcPos, dest, 0.5f);
			// Only units within half the move distance of the midpoint are checked, which limits
			// the infinite line to roughly the segment.
			List<Unit> listUnit = UnitMng.Instance.collectAreaUnits(collectPos, moveDis*0.5f, 
										campType, UnitState.None, UnitState.None, false, false);
			for(int i=0, imax=listUnit.Count; i<imax; ++i)
			{
				Unit u = listUnit[i];
				
				// 去除自己 和 链接的对象
				if( u == this ||
					u == linker)
					continue;
				
				Vector3 unitPos = u.m_cachedTransform.localPosition;
				// Distance from a unit's edge to the line; a value below the clearance blocks the
				// move.
				float newDis = Mathf.Abs(a * unitPos.x + b * unitPos.z + c) * disFix - u.Radius;
				
				if(newDis < lineW)
					return false; // can not move
			}
			
			moveTo(dest);
			return true;
		}
		
		// 移动到目标的随机周围位置, 半球选择角度 (0,360)
		public bool moveToTargetRandom(Unit target, float minR, float halfAngle)
		{
			// Throttled to one attempt per 0.5 s, but only the fallback move sets the timestamp.
			if(Time.time - m_lastRandomMoveTime < 0.5f)
				return false;
		
			if(target == null || target.Equals(null))
				return false;
				
			Vector3 srcPos = m_cachedTransform.localPosition;
			Vector3 destPos = target.m_cachedTransform.localPosition;
			float targetR = target.Radius;
			// Ring distance from the target's center.
			float testR = minR + targetR;
			
			// temp dir without random deviation, if can not move to dest, use this datas
			Vector3 moveDir = (srcPos - destPos).normalized;
			// First try: the point on the ring straight between the target and this unit.
			Vector3 testPos = destPos + moveDir * testR;
			
			if(moveToWithCheck(testPos, target))
				return true;
			
			float tempAngle = Quaternion.LookRotation(moveDir).eulerAngles.y;
			// The angle is halved: passing 180 gives 90, so points at 45 and 90 degrees are tried
			// on each side, the radius growing by the target radius at every step.
			halfAngle *= 0.5f;
			float offsetAngle = 0;
			float moveR = testR;
			float moveAngle = 0;
			
			// test left points
			while(offsetAngle < halfAngle)
			{
				offsetAngle += 45;
				moveR += targetR;
				moveAngle = (tempAngle + offsetAngle) * Mathf.Deg2Rad;
				moveDir = new Vector3(Mathf.Sin(moveAngle), 0, Mathf.Cos(moveAngle));
				testPos = destPos + moveDir * moveR;
				
				if(moveToWithCheck(testPos, target)) // map to left hand : + (-y)
					return true;
			}
			
			// test right points
			offsetAngle = 0;
			moveR = testR;
			while(offsetAngle > -halfAngle)
			{
				offsetAngle -= 45;
				moveR += targetR;
				moveAngle = (tempAngle + offsetAngle) * Mathf.Deg2Rad;
				moveDir = new Vector3(Mathf.Sin(moveAngle), 0, Mathf.Cos(moveAngle));
				testPos = destPos + moveDir * moveR;
				
				if(moveToWithCheck(testPos, target))
					return true;
			}
			
			// default back direction random move, if max if half angle
			moveAngle = (tempAngle + m_defaultRandomMoveAngle) * Mathf.Deg2Rad;
			// Fallback: step sideways by ±90 degrees from this unit's own position, using the
			// radius reached by the last sweep; the move is issued even though false is returned.
			moveDir = new Vector3(Mathf.Sin(moveAngle), 0, Mathf.Cos(moveAngle));
			testPos = srcPos + moveDir * moveR;
			moveTo(testPos);
			
			m_lastRandomMoveTime = Time.time;
			return false;
		}
		
		public void stopMove()
		{
			if(NavEnable)
			{
				// Acceleration is restored so the next move does not start with a value lowered
				// during a transition.
				m_navMeshAgent.acceleration = MaxAcceleration;
				m_navMeshAgent.Stop();
				
				// Idle goes through changeMotion, so a higher-priority motion that is playing may
				// refuse it.
				changeMotion(m_defaultIdleMotionHash);
			}
			
			m_bNavMoving = false;
			
			// The footstep effect goes back to the pool.
			if(m_moveFootEffectTrans != null)
			{
				EffectMng.Instance.poolEffect(m_moveFootEffectTrans);
				m_moveFootEffectTrans = null;
			}
		}
		
		public bool isReachable(Vector3 point, float checkDis = 0.5f)
		{
			if(NavEnable)
			{
				NavMeshPath path = new NavMeshPath();
				// Reachable means the path's last corner lies within checkDis of the point; a
				// partial path ends short and fails. Without navigation every point counts as
				// reachable.
				if(m_navMeshAgent.CalculatePath(point, path))
				{
					Vector3 realDest = path.corners[path.corners.Length-1];
					if(ConfigUtility.Equal(realDest, point, checkDis)) // equals target destination
						return true;
				}
				
				return false;
			}
			
			return true;
		}
		
		public bool isTouchable(Unit t)
		{
			Vector3 srcPos = m_cachedTransform.localPosition;
			Vector3 destPos = t.m_cachedTransform.localPosition;
			// Can't Reach?
			// Test Around Points
			float targetRadius = t.Radius;
			// Radius of the ring of test points; it stays above the 0.5 check distance of
			// isReachable.
			float touchDis = targetRadius + 1;//used point value must bigger than checkDis
			if(isReachable(destPos))
				return true;
				
			Vector3 moveDir = (srcPos - destPos).normalized;
			Vector3 testPos;
			
			float tempAngle = Quaternion.LookRotation(moveDir).eulerAngles.y;
			float offsetAngle = 0;
			float moveAngle = 0;
			
			// test around
			while(offsetAngle < 360)
			{
				// Eight points 45 degrees apart; the last one is back at the starting direction.
				offsetAngle += 45;
				moveAngle = (tempAngle + offsetAngle) * Mathf.Deg2Rad;
				moveDir = new Vector3(Mathf.Sin(moveAngle), 0, Mathf.Cos(moveAngle));
				testPos = destPos + moveDir * touchDis;
				
				if(isReachable(testPos))
					return true;
			}
			return false;
		}
		
		public void hitBack(Vector3 dir,float dis)
		{
			// Units with a RigidBody buff ignore knockback.
			if(IsRigidBody)
				return;
			
			m_hitBackDir = dir;
			m_hitBackRemainDis = dis;
		}
		
		private void updateMove()
		{
			// Knockback overrides navigation and facing every frame it lasts.
			if(m_hitBackRemainDis > 0)
			{
				stopMove();
				
				// update move
				float deltaMove = HitBackSpeed * Time.deltaTime;
				// At 10 units/s and 0.02 s frames, a 1-unit knockback takes five 0.2 steps; the
				// last step is clamped and the remaining distance set to -1.
				if(deltaMove >= m_hitBackRemainDis)
				{
					deltaMove = m_hitBackRemainDis;
					m_hitBackRemainDis = -1;
				}
				else
					m_hitBackRemainDis -= deltaMove;
					
				// Displacement is dir times the step, so the distance actually travelled scales
				// with dir's length.
				m_cachedTransform.localPosition += m_hitBackDir * deltaMove;
			}
			else
			{
				if(m_bNavMoving)
				{
					Vector3 srcPos = m_cachedTransform.position;
					// Arrival needs x and z within MoveArriveDis and y within 1.
					if( Mathf.Abs(m_curNavDestPos.x - srcPos.x) < ConfigUtility.MoveArriveDis &&
						Mathf.Abs(m_curNavDestPos.y - srcPos.y) < 1 &&
						Mathf.Abs(m_curNavDestPos.z - srcPos.z) < ConfigUtility.MoveArriveDis)
					{
						stopMove();
					}
					else
					{
						if(m_animator != null)
						{
							// The move motion is requested every frame; the agent gets the
							// destination only once the animator is in the move state or in a
							// transition.
							m_nextMotionNameHash = m_defaultMoveMotionHash;
							m_nextMotionSpeed = CurMoveSpeedScale;
							
							if( m_animator.GetCurrentAnimatorStateInfo(0).nameHash == m_nextMotionNameHash ) 
							{
								m_navMeshAgent.acceleration = MaxAcceleration; // avoid base motion-change not move when move-speed high
								m_navMeshAgent.SetDestination(m_curNavDestPos);
							}
							else if(m_animator.IsInTransition(0))
							{
								// During a transition acceleration follows its progress: 40 %
								// through gives 40.
								AnimatorTransitionInfo info = m_animator.GetAnimatorTransitionInfo(0);
								
								// avoid no moving caused by destination change and now in transition
								// 如果一直在动作转换阶段， 则一直不会移动
								m_navMeshAgent.acceleration = Mathf.Lerp(0, MaxAcceleration, info.normalizedTime);
								m_navMeshAgent.SetDestination(m_curNavDestPos);
							}
							
							// move-foot effect
							if(m_moveFootEffect!=null && m_moveFootEffectTrans==null)
							{
								m_moveFootEffectTrans = EffectMng.Instance.genEffect(m_moveFootEffect, 
																	Vector3.zero, 
																	Quaternion.identity, 
																	m_cachedTransform, 
																	-1);
							}
							
							// move-foot SE
							if(m_moveFootSE!=null && Time.time - m_moveFootSELastTime > 1f)
							{
								m_moveFootSELastTime = Time.time;
								MonoSingleton<AudioMng>.Instance.playSE(m_moveFootSE, srcPos, -1);
							}
						}
					}
				}
				else if(m_bDoingFace)
				{
					// Turn by at most one frame of angular speed along the shorter way around.
					float deltaAngle = CurAngularSpeed * Time.deltaTime;
					
					float srcAngle = m_cachedTransform.rotation.eulerAngles.y;
					// From 350 to 10: dest is smaller, dif is 340, over 180, so it becomes 20 and
					// the turn is positive, crossing 360. From 10 to 90 the turn is 80 or one
					// frame's step, whichever is smaller.
					if(m_destFaceAngle > srcAngle)
					{
						float dif = m_destFaceAngle - srcAngle;
						// choose nearly pass [map-2d] -180 ~        180]
						if( dif > 180)
						{
							dif = 360 - dif; 
							deltaAngle = -(dif > deltaAngle ? deltaAngle : dif);
						}
						else
							deltaAngle = dif > deltaAngle ? deltaAngle : dif;
							
						// Turning stops once the difference measured before this frame's step is 1
						// degree or less.
						m_bDoingFace =  dif > 1; // ignore dif < 1
					}
					else
					{
						float dif = srcAngle - m_destFaceAngle;
						if(dif > 180)
						{
							dif = 360 - dif; // always  dif >= 0
							deltaAngle = dif > deltaAngle ? deltaAngle : dif;
						}
						else
							deltaAngle = -(dif > deltaAngle ? deltaAngle : dif);
							
						m_bDoingFace = dif > 1; // ignore dif < 1
					}
					
					srcAngle += deltaAngle;
					m_cachedTransform.rotation = Quaternion.Euler(0, srcAngle, 0);
				}
			} // end if hit back
			
			// follow
			if(m_followTarget != null && !m_followTarget.Equals(null))
			{
				// Runs after movement and even during knockback.
				Vector3 fp = m_followTarget.m_cachedTransform.localPosition;
				Vector3 sp = m_cachedTransform.localPosition;
				float dis = Vector3.Distance(fp, sp);
				// At 10 or more units apart the unit teleports to a random point m_followDis from
				// the target; beyond m_followDis + 1, or closer than 1, it walks to the point
				// m_followDis from the target on its current side.
				if(dis >= 10)
				{
					float angle = Random.Range(0f, Mathf.PI * 2);
					Vector3 offset = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));
					setPosition(fp + offset * m_followDis);
				}
				else if(dis > m_followDis + 1 || dis < 1)
				{
					Vector3 dir = (sp - fp);
					dir.Normalize();
					moveTo(fp + dir * m_followDis);
				}
			} // end follow target
			
			// While IgnoreCollide is present, avoidance is forced off each frame; updateBuffs
			// restores the stored type when it ends.
			if(hasBuff(UnitState.IgnoreCollide))
			{
				if(m_navMeshAgent!=null && m_navMeshAgent.obstacleAvoidanceType != ObstacleAvoidanceType.NoObstacleAvoidance)
					m_navMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
			}
		}
		
		public NavMeshObstacle NavObstacle
		{
			get
			{
				if(m_navMeshObstacle == null)
				{
					// Created on first access as a carving child; its radius 0.5 and height 1 are
					// then sized through the child's localScale.
					m_navMeshObstacle = new GameObject("NavObstacle").AddComponent<NavMeshObstacle>();
					m_navMeshObstacle.gameObject.layer = gameObject.layer;
					
					// links
					Transform trans = m_navMeshObstacle.transform;
					trans.parent = m_cachedTransform;
					trans.localPosition = Vector3.zero;
					trans.localRotation = Quaternion.identity;
					trans.localScale = Vector3.one;
					
					m_navMeshObstacle.radius = .5f;
					m_navMeshObstacle.height = 1;
					m_navMeshObstacle.carving = true;
				}
				
				return m_navMeshObstacle;
			}
		}
		
		public Vector3 NavObstacleSize
		{
			set
			{
				// A size with sqrMagnitude up to 0.01 (length 0.1) disables an existing obstacle
				// without creating one.
				if(value.sqrMagnitude > 0.01f)
				{
					NavObstacle.transform.localScale = value;
					m_navMeshObstacle.enabled = true;
				}
				else if(m_navMeshObstacle!=null)
				{
					m_navMeshObstacle.enabled = false;
				}
			}
		}
		#endregion
		#region shadow
		public SkinnedMeshRenderer SMRender
		{
			get
			{
				if(m_smRender == null)
				{
					// Looked up on this object only, not its children.
					m_smRender = GetComponent<SkinnedMeshRenderer>();
				}
				return m_smRender;
			}
		}
		
		public void reCalculateShadow()
		{
			switch(m_shadowType)
			{
				case ShadowType.Static:
					// The shadow type is recognised by object name; an object of the other type is
					// destroyed and replaced.
					if(m_shadowObj!=null && !m_shadowObj.name.Equals("simpleShadow"))
					{
						Object.Destroy(m_shadowObj);
						m_shadowObj = null;
					}
					
					if(m_shadowObj==null)
					{
						m_shadowObj = Object.Instantiate(Resources.Load("simpleShadow", typeof(GameObject))) as GameObject;
						m_shadowObj.name = "simpleShadow";
					}
					
					// bind
					m_shadowObj.layer = gameObject.layer;
					Transform t = m_shadowObj.transform;
					t.parent = m_cachedTransform;
					t.localPosition = new Vector3(0, 0.01f, 0);
					t.localRotation = Quaternion.Euler(270, 0, 0); // real coordinate
					// Radius 0.5 gives a sprite scale of 75.
					float scale = Radius * 150;
					t.localScale = new Vector3(scale, scale, 1);
					
					break;
				case ShadowType.Projector:
					if(m_shadowObj!=null && !m_shadowObj.name.Equals("shadow"))
					{
						Object.Destroy(m_shadowObj);
						m_shadowObj = null;
					}
					
					if(m_shadowObj==null)
					{
						m_shadowObj = Object.Instantiate(Resources.Load("shadow", typeof(GameObject))) as GameObject;
						m_shadowObj.name = "shadow";
					}
					
					// bind
					m_shadowObj.layer = gameObject.layer;
					UnityEngine.Projector proj = m_shadowObj.GetComponent<UnityEngine.Projector>();
					proj.orthoGraphicSize = BoundSize.x;
					proj.ignoreLayers = ~(1 << 10); // ignore no-shadow layer
					
					t = m_shadowObj.transform;
					t.parent = m_cachedTransform;
					// Dividing by the unit's y scale puts the projector 2 world units above the
					// root.
					t.localPosition = new Vector3(0, 2 / m_cachedTransform.localScale.y, 0) ; // real coordinate
					t.localScale = Vector3.one;
					
					break;
				case ShadowType.RealTime:
					// Real-time and any other types use no shadow object.
					if(m_shadowObj!=null)
					{
						Object.Destroy(m_shadowObj);
						m_shadowObj = null;
					}
					
					break;
				default:
					if(m_shadowObj!=null)
					{
						Object.Destroy(m_shadowObj);
						m_shadowObj = null;
					}
					break;
			}
		}
		#endregion
		#region skill
		public void setSkill(SkillIndex index, object/*cs LightObject*/ data)
		{
			// Out-of-range indices are ignored; null data clears the slot.
			if((int)index >= 0 && (int)index < (int)SkillIndex.Max)
			{
				if(data != null)
				{
					// The ISkill comes from the script object's "m_csSkill" field and records its
					// slot and owning script object.
					ISkill skill = (ISkill)((LightObject)data).ro["m_csSkill"].value;
					skill.m_skillIndex = index;
					skill.m_scriptObj = data;
					m_skills[(int)index] = skill;
				}
				else
				{
					m_skills[(int)index] = null;
				}
			}
		}
		
		public ISkill getSkill(SkillIndex index)
		{
			// When m_customData holds a Unit, SP4 is that Unit's skill.
			if(index == SkillIndex.SP4) // town/wood/birthStone may use custom-data as self
			{
				Unit owner = m_customData as Unit;
				if(owner != null)
					return owner.getSkill(SkillIndex.SP4);
			}
			
			if((int)index >= 0 && (int)index < (int)SkillIndex.Max)
				return m_skills[(int)index];
			return null;
		}
		
		public float getSkillCD(SkillIndex index)
		{
			if(index == SkillIndex.SP4)
			{
				Unit owner = m_customData as Unit;
				if(owner != null)
					return owner.getSkillCD(SkillIndex.SP4);
			}
			
			// check exist
			if (!isValidSkill(index)) 
				return 0;
			
			// normal attack continue combo
			if(index==SkillIndex.SP1 || index==SkillIndex.SP1_2 || index==SkillIndex.SP1_3) // combo
			{
				SkillIndex lastUse = getLaseUseSkill();
				// Combo readiness: if SP1 started at t = 10, SP1_2 exists and ComboValidGap is 5,
				// SP1 reads as ready (1) at t = 13, and at t = 16 it reports SP1's own cooldown.
				if(lastUse == SkillIndex.SP1 && getSkill(SkillIndex.SP1_2)!=null && Utility.curTime - m_skills[(int)SkillIndex.SP1].m_startTime < ComboValidGap)
				{
					return 1;
				}
				else if(lastUse == SkillIndex.SP1_2 && getSkill(SkillIndex.SP1_3)!=null && Utility.curTime - m_skills[(int)SkillIndex.SP1_2].m_startTime < ComboValidGap)
				{
					return 1;
				}
				
				// Every stage of the first combo shares SP1's cooldown.
				return m_skills[(int)SkillIndex.SP1].CDProcess;
			}
			else if(index==SkillIndex.SP2 || index==SkillIndex.SP2_2) // combo
			{
				SkillIndex lastUse = getLaseUseSkill();
				if(lastUse == SkillIndex.SP2 && getSkill(SkillIndex.SP2_2)!=null && Utility.curTime - m_skills[(int)SkillIndex.SP2].m_startTime < ComboValidGap)
				{
					return 1;
				}
				
				// Both stages of the second combo share SP2's cooldown.
				return m_skills[(int)SkillIndex.SP2].CDProcess;
			}
			
			return m_skills[(int)index].CDProcess;
		}
		
		public string getSkillIcon(SkillIndex index, bool sameTag = false)
		{
			if(index == SkillIndex.SP4)
			{
				Unit owner = m_customData as Unit;
				if(owner != null)
					return owner.getSkillIcon(SkillIndex.SP4, sameTag);
			}
			
			// check exist
			if (!isValidSkill(index)) 
				return "5000";
			
			ISkill sk = m_skills[(int)index];
			SkillInfoTab skb = sk.m_skillBase;
			if(skb == null)
			{	
				return sk.m_skillIcon;
			}
			else
			{
				SkillInfoTab siTab;
				// With sameTag, the level-0 variant's icon is used when the table has it.
				if(sameTag && 
					MonoSingleton<ResTableMng>.Instance.tryGetInfo<SkillInfoTab>(skb.sameSkillByLevel(0), out siTab)
					)
				{
					return siTab.icon;
				}
				
				return skb.icon;
			}
		}
		
		public bool isValidSkill(SkillIndex index)
		{
			if(index == SkillIndex.SP4)
			{
				Unit owner = m_customData as Unit;
				// A dead owner does not answer; the unit's own SP4 slot is checked instead.
				if(owner != null && !owner.IsDie)
					return owner.isValidSkill(SkillIndex.SP4);
			}
			
			if((int)index < 0) 
				return false;
			if((int)index >= (int)SkillIndex.Max) 
				return false;
				
			ISkill sk = m_skills[(int)index];
			if(sk == null) 
				return false;
				
			SkillInfoTab skb = m_skills[(int)index].m_skillBase;
			// A table entry with level 0 or less counts as not learned.
			if(skb!=null && skb.level<=0) 
				return false;
				
			return true;
		}

		public float getSkillUseDis(SkillIndex index)
		{
			if(index == SkillIndex.SP4)
			{
				Unit owner = m_customData as Unit;
				if(owner != null)
					return owner.getSkillUseDis(SkillIndex.SP4);
			}
			
			if(!isValidSkill(index))
				return 0;
			
			return m_skills[(int)index].m_startUseDis;
		}
		
		public SkillIndex getLaseUseSkill()
		{
			// Returns the running skill, or the last one that ended.
			if(m_curSkillIndex != SkillIndex.None)
				return m_curSkillIndex;
			return m_previousSkillIndex;
		}
		
		public bool isSkillCombo()
		{
			// two normal attack
			return m_curSkillIndex == SkillIndex.NormalAttack ||
				   m_curSkillIndex == SkillIndex.Combo1 ||
				   m_curSkillIndex == SkillIndex.Combo2 ||
				   m_curSkillIndex == SkillIndex.Combo3;
		}
		
		public bool isInSkillUseDis(SkillIndex index, Unit target, float dis1, float dis2)
		{
			if(index == SkillIndex.SP4)
			{
				Unit owner = m_customData as Unit;
				if(owner != null)
					return owner.isInSkillUseDis(SkillIndex.SP4, target, dis1, dis2);
			}
			
			if(!isValidSkill(index))
				return false;
			
			if(target == null)
				return true;
				
			float dis = m_skills[(int)index].m_startUseDis;
			
			// Use distance 2, forward fight radius 0.1, target radius 0.5 and dis2 1 give 3.6.
			float canUseDis = dis + RadiusForwardFight + target.Radius + dis2;
			float distance = Vector3.Distance(m_cachedTransform.localPosition, target.m_cachedTransform.localPosition);
			if(distance > canUseDis)
				return false;
			
			// some condition we always can use skill:
			if( CurMoveSpeed < 0.1f || dis < 4f || dis >20f)
				return true;
			
			// Closer than testDis counts as in range only when the point testDis + 1 behind this
			// unit, seen from the target, is unreachable; a reachable point means the unit has
			// room to back off. Immobile units and use distances under 4 or over 20 skip this
			// test.
			float testDis = dis1 * canUseDis;
			if( distance >= testDis ) 
				return true;
			
			Vector3 dir = (m_cachedTransform.localPosition - target.m_cachedTransform.localPosition).normalized;
			if( !isReachable(target.m_cachedTransform.localPosition + dir * (testDis+1), 0.5f))
				return true;
			
			return false;
		}
		
		public bool useSkill(SkillIndex index, Unit target = null)
		{
			if(index == SkillIndex.SP4)
			{
				Unit owner = m_customData as Unit;
				if(owner != null)
					return owner.useSkill(SkillIndex.SP4, target);
			}
			
			// Only one skill runs at a time.
			if(m_curSkillIndex != SkillIndex.None) // already running skill
				return false;
			
			if(!IsCanAttack) // cannot attack
				return false;
			
			// A cooldown process of 1 means ready.
			if(getSkillCD(index) < 1)
				return false;
			
			// The skill's motion must be accepted before any skill state changes.
			ISkill sk = m_skills[(int)index];
		
			// change motion
			if(!changeMotion(sk.m_motionHash, -1, true)) // cannot change motion
				return false;
			
			// init gen time if not config
			if(sk.m_genDamEndTimeN<0)
				sk.m_genDamEndTimeN = MotionHash.exitTime(sk.m_motionHash, m_customMotionMap);
			
			// reset combo temp data
			if(index==SkillIndex.SP1 || index==SkillIndex.SP1_2 || index==SkillIndex.SP1_3)
			{
				// attack ghost
				if(m_skills[(int)SkillIndex.SP1]!=null)
					m_skills[(int)SkillIndex.SP1].resetTempData(target);
				if(m_skills[(int)SkillIndex.SP1_2]!=null)
					m_skills[(int)SkillIndex.SP1_2].resetTempData(target);
				if(m_skills[(int)SkillIndex.SP1_3]!=null)
					m_skills[(int)SkillIndex.SP1_3].resetTempData(target);
			}
			else if(index==SkillIndex.SP2 || index==SkillIndex.SP2_2)
			{
				// attack ghost
				if(m_skills[(int)SkillIndex.SP2]!=null)
					m_skills[(int)SkillIndex.SP2].resetTempData(target);
				if(m_skills[(int)SkillIndex.SP2_2]!=null)
					m_skills[(int)SkillIndex.SP2_2].resetTempData(target);
			}
			else
				sk.resetTempData(target);
			
			// init average use data
			m_curSkillIndex = index;
			// Start of the per-skill state that updateSkillUse follows each frame.
			m_curSkillTarget = target;
			m_curSkillRealStart = false;
			
			// face target
			if(target != null)
				faceTo(target.m_cachedTransform.localPosition);

			// stop move
			if(sk.m_stopMove)
				stopMove();
				
			// gen buff
			sk.generateBuff(this, target);

			// generate effect & se when motion play
			if(sk.m_genDamStartTimeN<0)
			{
				// A skill with a negative damage start does everything at once: effects, one
				// damage call with an empty state info and factor 1, then the end.
				playSkillEffectAndSE(sk);
				sk.generateDamage(this, target, new AnimatorStateInfo(), 1);
				skillEnd();
			}

			return true;
		}
		
		public bool useComboSkill(SkillIndex index, Unit target, bool changeDis = true)
		{
			if(index==SkillIndex.SP4)
			{
				Unit owner = m_customData as Unit;
				if(owner != null)
					return owner.useComboSkill(SkillIndex.SP4, target, changeDis);
			}
			
			SkillIndex lastUse = getLaseUseSkill();
			if(index==SkillIndex.NormalAttack) // normal attack has combo logic
			{
				int curMotionHash = getCurMotionHash();
				// NormalAttack chains to Combo1, Combo2, Combo3 only while the previous stage is
				// both the last used skill and the playing motion; a failed continuation falls
				// through to the plain use below.
				if(curMotionHash==MotionHash.NormalAttack && lastUse==SkillIndex.NormalAttack && useSkill(SkillIndex.Combo1, target))
				{
					return true;
				}
				else if(curMotionHash==MotionHash.Combo1 && lastUse==SkillIndex.Combo1 && useSkill(SkillIndex.Combo2, target))
				{
					return true;
				}
				else if(curMotionHash==MotionHash.Combo2 && lastUse==SkillIndex.Combo2 && useSkill(SkillIndex.Combo3, target))
				{
					return true;
				}
				
			}
			else if(index==SkillIndex.SP1)
			{ // attack ghost combo
				// Each continuation must start within ComboValidGap of the previous stage's start.
				if(lastUse==SkillIndex.SP1 && Utility.curTime - m_skills[(int)SkillIndex.SP1].m_startTime < ComboValidGap && useSkill(SkillIndex.SP1_2, target))
					return true;
				if(lastUse==SkillIndex.SP1_2 && Utility.curTime - m_skills[(int)SkillIndex.SP1_2].m_startTime < ComboValidGap && useSkill(SkillIndex.SP1_3, target))
					return true;
				
			}
			else if(index==SkillIndex.SP2)
			{
				if(lastUse==SkillIndex.SP2 && Utility.curTime - m_skills[(int)SkillIndex.SP2].m_startTime < ComboValidGap && useSkill(SkillIndex.SP2_2, target))
					return true;
			}
			
			// Out of range and not already navigating: walk toward the target and report false, so
			// the caller retries later.
			if( changeDis && 
				!isInSkillUseDis(index, target, 0, 1) && 
				!IsNavMoving  // if is navMoving, not explode isInSkillDistance
				)
			{
				float viewDis = target.Radius + getSkillUseDis(index);
				Vector3 dir = (target.m_cachedTransform.localPosition - m_cachedTransform.localPosition).normalized;
				// Stops at 90 % of target radius plus use distance: radius 0.5 and use distance 2
				// stop 2.25 from the target's center.
				Vector3 cacDestPos = target.m_cachedTransform.localPosition - dir * viewDis * 0.9f;
				
				moveTo(cacDestPos);
				
				return false;
			}
			
			return useSkill(index, target);
		}
		
		public void breakSkill() // auto after attackEffect/beInterrupt
		{
			for(int i=0,imax=m_curSkillStartEffects.Count; i<imax; ++i)
			{
				Transform t = m_curSkillStartEffects[i];
				if(t!=null && !t.Equals(null))
					Object.Destroy(t.gameObject);
			}
			
			// Breaking a combo records its final stage as the previous skill, so getSkillCD then
			// reports SP1's own cooldown and useComboSkill finds no continuation.
			if(m_curSkillIndex==SkillIndex.SP1 || m_curSkillIndex==SkillIndex.SP1_2 || m_curSkillIndex==SkillIndex.SP1_3)
			{
				m_curSkillIndex = SkillIndex.SP1_3;
				if(m_skills[(int)SkillIndex.SP1]!=null)
					m_skills[(int)SkillIndex.SP1].resetTempData(null);
				if(m_skills[(int)SkillIndex.SP1_2]!=null)
					m_skills[(int)SkillIndex.SP1_2].resetTempData(null);
				if(m_skills[(int)SkillIndex.SP1_3]!=null)
					m_skills[(int)SkillIndex.SP1_3].resetTempData(null);
			}
			else if(m_curSkillIndex==SkillIndex.SP2 || m_curSkillIndex==SkillIndex.SP2_2)
			{
				m_curSkillIndex = SkillIndex.SP2_2;
				if(m_skills[(int)SkillIndex.SP2]!=null)
					m_skills[(int)SkillIndex.SP2].resetTempData(null);
				if(m_skills[(int)SkillIndex.SP2_2]!=null)
					m_skills[(int)SkillIndex.SP2_2].resetTempData(null);
			}
			
			skillEnd();
		}
		
		void skillEnd()
		{
			// The previous skill is recorded only when one was running.
			if(m_curSkillIndex != SkillIndex.None)
				m_previousSkillIndex = m_curSkillIndex;
			m_curSkillIndex = SkillIndex.None;
			m_curSkillTarget = null;
			// The list is cleared without destroying anything; only breakSkill destroys start
			// effects first.
			m_curSkillStartEffects.Clear();
		}
		
		// generate startEffect and startSE
		void playSkillEffectAndSE(ISkill sk)
		{
			Vector3 myPos = m_cachedTransform.localPosition;
			for(int i=0,imax=sk.m_listStartEffects.Count; i<imax; ++i)
			{
				SkillStartEffect sse = sk.m_listStartEffects[i];
				Transform t = null;
				// With no bind bone, the effect is placed in the world facing the target; head,
				// body and foot attach under the root at those heights; any other name is looked
				// up as a bone.
				if(string.IsNullOrEmpty(sse.bindBone))
				{
					Quaternion q;
					if(m_curSkillTarget!=null)
						q = Quaternion.LookRotation( (m_curSkillTarget.m_cachedTransform.localPosition - myPos).normalized);
					else
						q = m_cachedTransform.localRotation;
					t = EffectMng.Instance.genEffect(sse.effect, myPos, q, null, -1);
				}
				else if(sse.bindBone.Equals("head"))
				{
					t = EffectMng.Instance.genEffect(sse.effect, new Vector3(0, Height, 0), Quaternion.identity, m_cachedTransform, -1);
				}
				else if(sse.bindBone.Equals("body"))
				{
					t = EffectMng.Instance.genEffect(sse.effect, new Vector3(0, Height * 0.5f, 0), Quaternion.identity, m_cachedTransform, -1);
				}
				else if(sse.bindBone.Equals("foot"))
				{
					t = EffectMng.Instance.genEffect(sse.effect, Vector3.zero, Quaternion.identity, m_cachedTransform, -1);
				}
				else
				{
					t = EffectMng.Instance.genEffectToBone(sse.effect, m_cachedTransform, sse.bindBone, -1);
				}
				
				// Entries may be null if no effect was spawned; breakSkill checks each one.
				m_curSkillStartEffects.Add(t);
			}
			
			
			for(int i=0,imax=sk.m_listStartSEs.Count; i<imax; ++i)
				MonoSingleton<AudioMng>.Instance.playSE(sk.m_listStartSEs[i], myPos, -1);
		}
		
		void updateSkillUse()
		{
			if(m_curSkillIndex != SkillIndex.None)
			{
				ISkill sk = m_skills[(int)m_curSkillIndex];
				
				// The skill's own motion is still pending, so wait for the animator.
				if(m_nextMotionNameHash == sk.m_motionHash)
					return;
					
				// Any other pending motion means the skill was interrupted.
				if(m_nextMotionNameHash != 0)
				{
					breakSkill();
					return;
				}
					
				AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
				// The animator left the skill's state without a pending request, which also breaks
				// the skill.
				if(info.nameHash != sk.m_motionHash)
				{
					breakSkill();
					return;
				}

				// play effect-atk
				if(!m_curSkillRealStart)
				{
					// Start effects fire once, on the first frame the skill's motion plays.
					m_curSkillRealStart = true;
					playSkillEffectAndSE(sk); // generate effect
				}
				
				// cal motion process
				float process = info.normalizedTime;
				
				// Damage window in normalized time: with a start of 0.3 and an end of 0.7, every
				// frame between them calls generateDamage with factor 1 until it returns true;
				// past 0.7 one last call uses 0.25 and the skill ends.
				if(process >= sk.m_genDamStartTimeN)
				{
					if(sk.m_startGenDamTime < 0)
					{
						// Records the time of the first frame in the damage window.
						sk.m_startGenDamTime = Time.time;
					}
					
					if(process >= sk.m_genDamEndTimeN)
					{
						sk.generateDamage(this, m_curSkillTarget, info, 0.25f);
						
						// skill end
						skillEnd();
					}
					else
					{
						if(sk.generateDamage(this, m_curSkillTarget, info, 1))
						{
							// skill end
							skillEnd();
						}
					}
				}
			}
		}
		#endregion
		#region collider
		public bool TriggerEnable
		{
			get
			{
				return gameObject.GetComponent<Rigidbody>() != null;
			}
			set
			{
				// The getter only reports whether a Rigidbody exists.
				Rigidbody r = gameObject.GetComponent<Rigidbody>();
				if(value)
				{
					if(r == null)
					{
						// Kinematic and without gravity, so the body lets Unity send trigger
						// events without physics moving the unit.
						r = gameObject.AddComponent<Rigidbody>();
						r.useGravity = false;
						r.isKinematic = true;
					}
				}
				else
				{
					if(r != null)
						Object.Destroy(r);
				}
			}
		}
		#endregion
	} // end of class Unit
} // end of namespace SOLVATOR
