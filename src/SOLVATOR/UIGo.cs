/*
 * Points an arrow along the nav-mesh path from the camera's controlled unit to the destination
 * given as param1 to reset. Each Update computes the path and takes the next corner. It projects
 * the unit and a point one unit toward that corner to screen space, then rotates m_anchorTrans to
 * match. m_reached adds hysteresis: the arrow hides once the 4.0 distance check passes and stays
 * hidden while the 12.0 check passes.
 */
using UnityEngine;

using Object = UnityEngine.Object;

namespace SOLVATOR
{
	// UIGo
	// 指引前往
	[AddComponentMenu("GUISingletons/UIGo")]
	public class UIGo : IBaseUI<UIGo>
	{
		protected const float EndDis = 4.0f;

		public Transform m_anchorTrans;
		public UISprite m_goImg;

		// data
		protected Vector3 m_destPos;
		protected bool m_reached;

		// alloc
		protected NavMeshPath m_navMeshPath;

		protected override void Awake()
		{
			m_navMeshPath = new NavMeshPath();
			base.Awake();
		}

		public override void reset( object param1 , object param2 , object param3 )
		{
			base.reset( param1 , param2 , param3 );
			// param1 must be a boxed Vector3; this unboxing cast throws on anything else.
			m_destPos = ( Vector3 )param1;
			m_reached = false;
		}

		protected override void Update()
		{
			base.Update();
			
			Unit unit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if( unit == null )
			{
				hide();
				return;
			}
			if( unit.m_navMeshAgent == null )
			{
				hide();
				return;
			}

			Vector3 curPos = unit.m_cachedTransform.localPosition;
			// Once reached, the arrow stays hidden until the looser 12.0 check fails, so standing
			// near the 4.0 edge does not flicker it.
			if( m_reached )
			{
				if( ConfigUtility.p2pDisNoY( curPos , m_destPos , 12.0f ) )
				{
					m_uiWidget.alpha = 0.0f;
					return;
				}
				m_reached = false;
			}
			if( !m_reached )
			{
				if( ConfigUtility.p2pDisNoY( curPos , m_destPos , EndDis ) )
				{
					m_uiWidget.alpha = 0.0f;
					m_reached = true;
					return;
				}
			}
			if( unit.m_navMeshAgent.CalculatePath( m_destPos , m_navMeshPath ) )
			{
				int checkPoints = m_navMeshPath.corners.Length;
				Vector3 checkPoint;
				// corners[0] is the start point, so the first corner ahead is corners[1] when the
				// path has one.
				if( checkPoints > 1 )
				{
					checkPoint = m_navMeshPath.corners[1];
				}
				else
				{
					checkPoint = m_navMeshPath.corners[0];
				}
				Vector3 dir = ( checkPoint - curPos ).normalized;

				Vector2 unitPos = ConfigUtility.GetScreenPosition( curPos , MonoSingleton<SceneCamera>.Instance.UnityCamera , false );
				// Moves both projections to centre-origin coordinates so their difference is a
				// screen-space direction.
				unitPos.x -= ConfigUtility.uiWidth * 0.5f;
				unitPos.y -= ConfigUtility.uiHeight * 0.5f;

				Vector2 chkPos = ConfigUtility.GetScreenPosition( curPos + dir , MonoSingleton<SceneCamera>.Instance.UnityCamera , false );
				chkPos.x -= ConfigUtility.uiWidth * 0.5f;
				chkPos.y -= ConfigUtility.uiHeight * 0.5f;

				m_anchorTrans.up = new Vector3( chkPos.x - unitPos.x , chkPos.y - unitPos.y , 0.0f ).normalized;
				m_uiWidget.alpha = 1.0f;
			}
			else
			{
				m_uiWidget.alpha = 0.0f;
			}
		}
	}
}
