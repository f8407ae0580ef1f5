/*
 * Drives the scene camera each LateUpdate, placing it at a yaw, pitch and distance offset from a
 * followed unit and smoothing both its position and its look-at point over time. A temporary view
 * can follow another unit for a set time and then ease back to the attached unit, all measured in
 * unscaled time. Each frame it also swaps the shader of colliders between the camera and the unit
 * to a see-through one, and restores them once they no longer block. Screen shake uses iTween on a
 * separate shaker object. Zoom is a coroutine that animates the attached unit's camera distance.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
	[AddComponentMenu("MonoSingletons/SceneCamera")]
	public class SceneCamera : MonoSingleton<SceneCamera>
	{
		/// <summary>
		/// Records one material whose shader was replaced and the shader to restore. The leave flag
		/// is set on every entry before each raycast pass and cleared for entries hit again.
		/// Entries still flagged after the pass are restored and removed.
		/// </summary>
		protected class CloudTransInfo
		{
			public GameObject go;
			public Shader oirShader;
			public Material mat;
			public bool leave;
		}

		private Camera m_cacheCamera;
		private Camera m_customCamera;
		private Unit m_attachUnit;
		private bool m_ctrlUnitEnable = true;
		/// <summary>
		/// Seconds left in the temporary view and in the return phase after it; -1 or any value at
		/// or below zero means the phase is over.
		/// </summary>
		protected float m_tempViewRemainTime = -1f;
		protected float m_tempViewBackRemainTime = -1f;

		public GameObject m_shakerObj;
		public float m_shakerMinDis = 8f;
		public float m_shakerMaxDis = 20f;
		protected bool m_imageEffectBloomEnable;
		protected float m_imageEffectBloomIntensity = 0.75f;

		public float m_cameraPitchSpeed = 30f;
		public float m_cameraYawSpeed = 30f;
		public float m_cameraScrollSpeed = 150f;
		/// <summary>
		/// Smoothed camera position and look-at point, with their SmoothDamp velocities. They
		/// persist across frames and are shared by every unit followed, so a change of target
		/// glides from wherever the camera last was.
		/// </summary>
		private Vector3 m_lastPos;
		private Vector3 m_tempSmoothVelocityPos;
		private Vector3 m_lastLookAtPos;
		private Vector3 m_tempSmoothVelocityLook;
		public bool m_cloudTransEnable = true;
		public Shader m_cloudTransShader;
		protected List<CloudTransInfo> m_cloudTransMats = new List<CloudTransInfo>();
		protected Unit m_tempViewUnit;
		protected float m_tempViewSmoothTime;

		/// <summary>
		/// Generation counter: each zoomScreen call increments it, and a running zoom coroutine
		/// stops once the value no longer matches the one it captured.
		/// </summary>
		private int m_zoomHash;

		public Camera UnityCamera
		{
			get
			{
				return m_cacheCamera;
			}
		}

		public Camera CustomCamera
		{
			get
			{
				// Looks up Camera.main again whenever the cached camera is missing.
				if(m_customCamera == null || m_customCamera.Equals(null))
				{
					m_customCamera = Camera.main;
				}
				return m_customCamera;
			}
		}

		public Camera ValidCamera
		{
			get
			{
				if(UnityCamera != null && UnityCamera.enabled)
				{
					return UnityCamera;
				}
				return CustomCamera;
			}
		}

		public Unit AttachUnit
		{
			get
			{
				if(m_attachUnit == null || m_attachUnit.Equals(null))
				{
					return null;
				}
				return m_attachUnit;
			}
		}

		/// <summary>
		/// Returns the attached unit only if control is enabled and the unit is present, active and
		/// not dead; otherwise null.
		/// </summary>
		public Unit CtrlUnit
		{
			get
			{
				if(!m_ctrlUnitEnable)
				{
					return null;
				}
				if(m_attachUnit == null || m_attachUnit.Equals(null))
				{
					return null;
				}
				if(!m_attachUnit.gameObject.activeSelf)
				{
					return null;
				}
				if(m_attachUnit.IsDie)
				{
					return null;
				}
				return m_attachUnit;
			}
		}

		public bool CtrlUnitEnable
		{
			get
			{
				return m_ctrlUnitEnable;
			}
			set
			{
				m_ctrlUnitEnable = value;
			}
		}

		public bool AudioListenerEnable
		{
			get
			{
				AudioListener component = GetComponent<AudioListener>();
				return component != null && component.enabled;
			}
			set
			{
				AudioListener component = GetComponent<AudioListener>();
				if(component != null)
				{
					component.enabled = value;
				}
			}
		}

		public bool ImageEffectBloomEnable
		{
			get
			{
				return m_imageEffectBloomEnable;
			}
			set
			{
				m_imageEffectBloomEnable = value;
				checkImageEffectBloom();
			}
		}

		public float ImageEffectBloomIntensity
		{
			get
			{
				return m_imageEffectBloomIntensity;
			}
			set
			{
				m_imageEffectBloomIntensity = value;
				checkImageEffectBloom();
			}
		}

		/// <summary>
		/// Acts on whichever camera is valid at the time of the call. BloomFast is added on demand,
		/// and turning bloom off only disables the component.
		/// </summary>
		public void checkImageEffectBloom()
		{
			Camera validCamera = ValidCamera;
			if(validCamera != null)
			{
				if(m_imageEffectBloomEnable)
				{
					BloomFast bloomFast = validCamera.GetComponent<BloomFast>();
					if(bloomFast == null)
					{
						bloomFast = validCamera.gameObject.AddComponent<BloomFast>();
					}
					if(!bloomFast.enabled)
					{
						bloomFast.enabled = true;
					}
					bloomFast.intensity = m_imageEffectBloomIntensity;
				}
				else
				{
					BloomFast bloomFast2 = validCamera.GetComponent<BloomFast>();
					if(bloomFast2 != null && bloomFast2.enabled)
					{
						bloomFast2.enabled = false;
					}
				}
			}
		}

		public bool IsTempViewUnit
		{
			get
			{
				return m_tempViewUnit != null;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			m_cacheCamera = base.gameObject.GetComponent<Camera>();
			// The shaker object is kept across scene loads, so it must be assigned before Awake.
			DontDestroyOnLoad(m_shakerObj);
		}

		private void LateUpdate()
		{
			// Example: tempViewUnit(u, 2, 1, 0.5) follows u for about 2 unscaled seconds, then
			// returns to the attached unit for about 1 second with smooth time 0.5. Calling
			// tempViewUnit here also re-copies the attached unit's camera angles onto the
			// temporary unit every frame.
			if(m_tempViewRemainTime > 0f && m_tempViewUnit != null && !m_tempViewUnit.Equals(null))
			{
				tempViewUnit(m_tempViewUnit, m_tempViewRemainTime - Time.unscaledDeltaTime, m_tempViewBackRemainTime, m_tempViewSmoothTime);
				updateByAttachUnit(m_tempViewUnit, false);
				updateCloudTrans(m_tempViewUnit);
			}
			else if(m_attachUnit != null && !m_attachUnit.Equals(null))
			{
				if(m_tempViewBackRemainTime > 0f)
				{
					tempViewUnit(m_tempViewUnit, m_tempViewRemainTime, m_tempViewBackRemainTime - Time.unscaledDeltaTime, m_tempViewSmoothTime);
					// The attached unit's own smooth time is swapped out only for this update and
					// restored afterwards, so the return glide uses the temporary view's speed.
					float cameraSmoothTime = m_attachUnit.m_cameraSmoothTime;
					m_attachUnit.m_cameraSmoothTime = m_tempViewSmoothTime;
					updateByAttachUnit(m_attachUnit, false);
					updateCloudTrans(m_attachUnit);
					m_attachUnit.m_cameraSmoothTime = cameraSmoothTime;
				}
				else
				{
					updateByAttachUnit(m_attachUnit, false);
					updateCloudTrans(m_attachUnit);
					// Clearing the temporary unit makes IsTempViewUnit false once both phases have
					// ended.
					m_tempViewUnit = null;
				}
			}
			else
			{
				m_tempViewUnit = null;
			}
		}

		public void attachToUnit(Unit unit)
		{
			// Runs only when the target changes. The update forces a move even if the target is
			// close, and the control message is sent even when unit is null.
			if(m_attachUnit != unit)
			{
				m_attachUnit = unit;
				if(m_attachUnit != null)
				{
					updateByAttachUnit(m_attachUnit, true);
				}
				MonoSingleton<LocalMng>.Instance.sendMsg(new CMessage(CmdEnum.lCtrlUnit));
			}
		}

		public void setViewYaw(float yaw)
		{
			if(AttachUnit != null)
			{
				AttachUnit.m_cameraYaw = yaw;
			}
		}

		public void setViewPitch(float pitch)
		{
			if(AttachUnit != null)
			{
				AttachUnit.m_cameraPitch = pitch;
			}
		}

		public void setViewHeight(float dis)
		{
			if(AttachUnit != null)
			{
				AttachUnit.m_cameraDis = dis;
			}
		}

		public void setSmoothTime(float smoothTime)
		{
			if(AttachUnit != null)
			{
				AttachUnit.m_cameraSmoothTime = smoothTime;
			}
		}

		public void setFollowBack(bool followBack)
		{
			if(AttachUnit != null)
			{
				AttachUnit.m_cameraFollowBack = followBack;
			}
		}

		public void tempViewUnit(Unit unit, float remainTime, float backTime, float smoothTime)
		{
			m_tempViewUnit = unit;
			m_tempViewRemainTime = remainTime;
			m_tempViewBackRemainTime = backTime;
			m_tempViewSmoothTime = smoothTime;
			// Frames the temporary unit with the attached unit's yaw, pitch, distance and
			// follow-back mode, and writes those values into the temporary unit's own fields.
			if(AttachUnit != null && unit != null)
			{
				unit.m_cameraYaw = AttachUnit.m_cameraYaw;
				unit.m_cameraPitch = AttachUnit.m_cameraPitch;
				unit.m_cameraDis = AttachUnit.m_cameraDis;
				unit.m_cameraSmoothTime = smoothTime;
				unit.m_cameraFollowBack = AttachUnit.m_cameraFollowBack;
			}
		}

		/// <summary>
		/// The look-at point is the unit's feet, or raised to half its height or full height. The
		/// camera target is that point plus the offset ConfigUtility.toVector3xz builds. The flag a
		/// forces an update even when the smoothed position is already within tolerance.
		/// </summary>
		private void updateByAttachUnit(Unit unit, bool a = false)
		{
			Vector3 vector = unit.m_cachedTransform.position;
			Vector3 lookAtPos = vector;
			if(unit.m_cameraLookAtPos == LookAtPos.Body)
			{
				lookAtPos.y += unit.Height * 0.5f;
			}
			else if(unit.m_cameraLookAtPos == LookAtPos.Head)
			{
				lookAtPos.y += unit.Height;
			}
			Vector3 vector2;
			if(unit.m_cameraFollowBack)
			{
				// Follow-back puts the camera opposite the unit's facing: a facing of 270 degrees
				// gives a yaw of 90.
				unit.m_cameraFollowBackYaw = Mathf.Repeat(unit.m_cachedTransform.localRotation.eulerAngles.y + 180f, 360f);
				vector2 = lookAtPos + ConfigUtility.toVector3xz(unit.m_cameraFollowBackYaw, unit.m_cameraFollowBackPitch, unit.m_cameraFollowBackDis);
			}
			else
			{
				vector2 = lookAtPos + ConfigUtility.toVector3xz(unit.m_cameraYaw, unit.m_cameraPitch, unit.m_cameraDis);
			}
			// The comparison is against the smoothed position, not the previous target, so damping
			// continues every frame until the camera settles within 0.01.
			if(a || !ConfigUtility.Equal(vector2, m_lastPos, 0.01f))
			{
				if(unit.m_cameraCheckHit)
				{
					// Casts from the unit's mid-height toward the desired position. On a hit, the
					// camera is placed 30% of the way from the hit point back toward the unit, so
					// it stays in front of the obstruction.
					Vector3 vector3 = vector;
					vector3.y += unit.Height * 0.5f;
					Vector3 vector4 = vector2 - vector3;
					float distance = Vector3.Distance(vector2, vector3);
					RaycastHit raycastHit;
					if(Physics.Raycast(vector3, vector4, out raycastHit, distance, 1536))
					{
						vector2 = Vector3.Lerp(raycastHit.point, vector3, 0.3f);
					}
				}
				// Each axis is damped separately, and the velocity for each is kept in the field
				// between frames.
				m_lastPos.x = ConfigUtility.SmoothDamp(m_lastPos.x, vector2.x, ref m_tempSmoothVelocityPos.x, unit.m_cameraSmoothTime);
				m_lastPos.y = ConfigUtility.SmoothDamp(m_lastPos.y, vector2.y, ref m_tempSmoothVelocityPos.y, unit.m_cameraSmoothTime);
				m_lastPos.z = ConfigUtility.SmoothDamp(m_lastPos.z, vector2.z, ref m_tempSmoothVelocityPos.z, unit.m_cameraSmoothTime);
				m_cachedTransform.localPosition = m_lastPos;
				m_lastLookAtPos.x = ConfigUtility.SmoothDamp(m_lastLookAtPos.x, lookAtPos.x, ref m_tempSmoothVelocityLook.x, unit.m_cameraSmoothTime);
				m_lastLookAtPos.y = ConfigUtility.SmoothDamp(m_lastLookAtPos.y, lookAtPos.y, ref m_tempSmoothVelocityLook.y, unit.m_cameraSmoothTime);
				m_lastLookAtPos.z = ConfigUtility.SmoothDamp(m_lastLookAtPos.z, lookAtPos.z, ref m_tempSmoothVelocityLook.z, unit.m_cameraSmoothTime);
				m_cachedTransform.LookAt(m_lastLookAtPos);
			}
			else if(!ConfigUtility.Equal(lookAtPos, m_lastLookAtPos, 0.01f))
			{
				m_lastLookAtPos.x = ConfigUtility.SmoothDamp(m_lastLookAtPos.x, lookAtPos.x, ref m_tempSmoothVelocityLook.x, unit.m_cameraSmoothTime);
				m_lastLookAtPos.y = ConfigUtility.SmoothDamp(m_lastLookAtPos.y, lookAtPos.y, ref m_tempSmoothVelocityLook.y, unit.m_cameraSmoothTime);
				m_lastLookAtPos.z = ConfigUtility.SmoothDamp(m_lastLookAtPos.z, lookAtPos.z, ref m_tempSmoothVelocityLook.z, unit.m_cameraSmoothTime);
				m_cachedTransform.LookAt(m_lastLookAtPos);
			}
		}

		private void updateCloudTrans(Unit unit)
		{
			if(m_cloudTransEnable)
			{
				Vector3 vector = unit.m_cachedTransform.position;
				Vector3 position = m_cachedTransform.position;
				for(int i = 0; i < m_cloudTransMats.Count; i++)
				{
					m_cloudTransMats[i].leave = true;
				}
				Vector3 normalized = (vector - position).normalized;
				// The ray starts 100 units behind the camera, which also catches objects just
				// behind it. It stops 0.5 short of the unit so the unit's own collider is not hit;
				// the length is 100 plus the camera-to-unit distance, minus 0.5.
				position -= normalized * 100f;
				float num = Vector3.Distance(position, vector) - 0.5f;
				RaycastHit[] array = Physics.RaycastAll(position, normalized, num, 1);
				int j = 0;
				int num2 = array.Length;
				while(j < num2)
				{
					RaycastHit raycastHit = array[j];
					Renderer renderer = raycastHit.collider.renderer;
					if(renderer != null)
					{
						Material material = renderer.material;
						if(material != null)
						{
							Shader shader = material.shader;
							if(shader != null)
							{
								GameObject gameObject = raycastHit.collider.gameObject;
								// The shader is swapped only the first time a collider is hit;
								// later hits only clear its leave flag through cloudContains.
								if(!cloudContains(gameObject))
								{
									CloudTransInfo item = new CloudTransInfo
									{
										go = gameObject,
										mat = material,
										oirShader = shader,
										leave = false
									};
									m_cloudTransMats.Add(item);
									material.shader = m_cloudTransShader;
									material.SetFloat("_Alpha", 0.3f);
								}
							}
						}
					}
					j++;
				}
				int k = 0;
				int count = m_cloudTransMats.Count;
				while(k < count)
				{
					CloudTransInfo cloudTransInfo = m_cloudTransMats[k];
					if(cloudTransInfo.leave)
					{
						// Decrementing k and count keeps the index on the next entry after
						// removal. The original shader is restored once the entry leaves the list.
						m_cloudTransMats.RemoveAt(k);
						count--;
						k--;
						cloudTransInfo.mat.shader = cloudTransInfo.oirShader;
					}
					k++;
				}
			}
		}

		/// <summary>
		/// Besides the lookup, clears the leave flag of a match, which the sweep in
		/// updateCloudTrans relies on.
		/// </summary>
		private bool cloudContains(GameObject go)
		{
			for(int i = 0; i < m_cloudTransMats.Count; i++)
			{
				if(m_cloudTransMats[i].go == go)
				{
					m_cloudTransMats[i].leave = false;
					return true;
				}
			}
			return false;
		}

		public void shakeScreen3D(int level, Vector3 pos, float duration = 1f, float delay = -1f)
		{
			// Full strength within m_shakerMinDis, nothing beyond m_shakerMaxDis, and linear
			// falloff between. With 8 and 20, level 5 at distance 14 gives a factor of 0.5 and
			// RoundToInt(2.5) = 2; the result is never below 1.
			float num = Vector3.Distance(pos, m_cachedTransform.position);
			if(num > m_shakerMaxDis)
			{
				return;
			}
			if(num > m_shakerMinDis)
			{
				float num2 = 1f - (num - m_shakerMinDis) / (m_shakerMaxDis - m_shakerMinDis);
				level = Mathf.Max(1, Mathf.RoundToInt(level * num2));
			}
			shakeScreen(level, duration, delay);
		}

		public void shakeScreen(int level, float duration = 1f, float delay = -1f)
		{
			// A running shake is destroyed and the shaker reset to its origin, so shakes do not
			// stack.
			if(level > 0)
			{
				iTween component = m_shakerObj.GetComponent<iTween>();
				if(component != null)
				{
					UnityEngine.Object.Destroy(component);
					m_shakerObj.transform.localPosition = Vector3.zero;
				}
				StartCoroutine(shakeScreenCoroutine(level, duration, delay));
			}
		}

		private IEnumerator shakeScreenCoroutine(int level, float duration, float delay)
		{
			if(delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			else
			{
				yield return new WaitForEndOfFrame();
			}
			// Amplitude is 0.05 per level on each axis, capped at level 10, which gives 0.5.
			iTween.ShakePosition(m_shakerObj, iTween.Hash(new object[]
			{
				"amount",
				0.05f * Vector3.one * Mathf.Min(10, level),
				"time",
				duration
			}));
			yield return 0;
		}

		public void zoomScreen(int power, float inTime = 0.5f, float outTime = 0.3f, float delay = -1f)
		{
			// A zero power is ignored; otherwise power is the exponent of the easing curve, and
			// each call supersedes any zoom still running.
			if(power != 0)
			{
				m_zoomHash++;
				StartCoroutine(zoomScreenCoroutine(power, inTime, outTime, delay, m_zoomHash));
			}
		}

		private IEnumerator zoomScreenCoroutine(int power, float inTime, float outTime, float delay, int zoomHash)
		{
			if(delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			if(AttachUnit == null)
			{
				yield break;
			}
			// Waiting one frame lets a later call in the same frame win before any distance is
			// changed.
			yield return 0;
			if(m_zoomHash != zoomHash)
			{
				yield break;
			}
			if(AttachUnit == null)
			{
				yield break;
			}
			// Uses scaled Time.time, unlike the temporary view, and zooms in toward m_cameraDisMin
			// and back out to the distance captured here.
			float oriDis = AttachUnit.m_cameraDis;
			float disMin = AttachUnit.m_cameraDisMin;
			float startTime = Time.time;
			while(true)
			{
				if(AttachUnit == null)
				{
					yield break;
				}
				if(m_zoomHash != zoomHash)
				{
					AttachUnit.m_cameraDis = oriDis;
					yield break;
				}
				float timed = Time.time - startTime;
				if(timed < inTime)
				{
					// Lerps from the current distance each frame, so the approach runs ahead of
					// the curve alone. Example: inTime 0.5 and power 2 at 0.25 s give t = 0.25.
					AttachUnit.m_cameraDis = Mathf.Lerp(AttachUnit.m_cameraDis, disMin, Mathf.Pow(timed / inTime, power));
				}
				else if(timed < inTime + outTime)
				{
					AttachUnit.m_cameraDis = Mathf.Lerp(disMin, oriDis, Mathf.Pow((timed - inTime) / outTime, power));
				}
				else
				{
					// Finishes on the exact starting distance so no rounding drift remains.
					AttachUnit.m_cameraDis = oriDis;
					yield break;
				}
				yield return 0;
			}
		}
	}
}
