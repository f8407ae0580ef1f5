/*
 * Turns a card from one face to the other by shrinking its X scale to zero, swapping the faces at
 * the halfway point, and widening it back to full width. reset shows one face at once, and play
 * runs the timed turn.
 */
using System.Collections;
using UnityEngine;

namespace SOLVATOR
{
	// a card that turns from its back to its front
	[AddComponentMenu("GUIWidgets/UICardOpenAnimation")]
	public class UICardOpenAnimation : MonoBehaviour
	{
		public UISprite m_frontImg;
		public UISprite m_backImg;
		public float m_duration = 0.4f;

		public void reset(bool showFront)
		{
			// Stops any running turn first, so an old coroutine cannot change the faces or the
			// scale after this.
			StopAllCoroutines();
			m_frontImg.gameObject.SetActive(showFront);
			m_backImg.gameObject.SetActive(!showFront);
			transform.localScale = Vector3.one;
		}

		public void play(bool toFront)
		{
			StopAllCoroutines();
			StartCoroutine(turn(toFront));
		}

		IEnumerator turn(bool toFront)
		{
			float half = m_duration * 0.5f;
			for (float t = 0f; t < m_duration; t += Time.deltaTime)
			{
				if (t >= half)
				{
					m_frontImg.gameObject.SetActive(toFront);
					m_backImg.gameObject.SetActive(!toFront);
				}
				// The X scale falls from 1 to 0 and then rises back to 1. For example, with
				// m_duration 0.4 the half is 0.2, so t = 0.1 gives a scale of 0.5 and t = 0.2
				// gives 0.
				transform.localScale = new Vector3(Mathf.Abs(t - half) / half, 1f, 1f);
				yield return null;
			}
			// The frame loop can end with the scale a little short of 1, so the final face and
			// full width are set here.
			reset(toFront);
		}
	}
}
