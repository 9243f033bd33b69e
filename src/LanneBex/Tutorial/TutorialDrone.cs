/*
 * Simulates a tutorial drone each physics step. It turns two controller levers into thrust, yaw,
 * tilt and sideways force on the Rigidbody, and also drives propeller spin and engine sound pitch.
 * Start silences the propellers and launches WaitLoadScene, which polls until the scene is loaded
 * and then looks up the camera and the SimulatorController. FixedUpdate calls ControlDynamics,
 * which reads the levers, lets ProcTutorialControl mask them for the current tutorial step,
 * optionally rotates inputs into the camera frame, tilts or self-levels the body, clamps tilt to
 * 20 degrees and adds random shake and bobbing while idle. Fields such as lastVelocity,
 * reactionState, the shake timers and m_vPrevVelocity carry state from one step to the next.
 */
using UnityEngine;
using System.Collections;
using LanneBex.Control;

namespace LanneBex.Tutorial {
	public class TutorialDrone : MonoBehaviour {
		#region DroneSound
		public GameObject		Prop1;					// 프롭.
		public GameObject		Prop2;					// 프롭.
		public GameObject		Prop3;					// 프롭.
		public GameObject		Prop4;					// 프롭.
		#endregion DroneSound

		public GameObject		m_PropGuard;			// 드론 가드.

		public SimulatorController	m_Controller;		// 컨트롤러.
		public float			m_fStopY;
		#region Control
		#endregion Control

		private Transform		m_Transform;			// 트랜스폼.
		private Transform		m_CameraTransform;		// 메인 카메라.
		private Transform		m_PropTransform1;		// 프로펠러.
		private Transform		m_PropTransform2;		// 프로펠러.
		private Transform		m_PropTransform3;		// 프로펠러.
		private Transform		m_PropTransform4;		// 프로펠러.
		/// <summary>
		/// PropellerVolumeControl subtracts this from the current velocity to get the per-step
		/// change that drives sound pitch.
		/// </summary>
		private Vector3	m_vPrevVelocity;				// 이전프레임 속도.
		#region Velocity
		/// <summary>
		/// Local-space velocity, recorded on every step that has pitch or roll input; after release
		/// it sets the direction of the counterforce applied in reaction state 1.
		/// </summary>
		private Vector3 lastVelocity;	// 실제 로컬 기울기.
		private Vector3 shakeVelocity;	// 흔들림 가속력.
		private Vector3 prevShakeVelocity;	// 이전 흔들림.
		/// <summary>
		/// Horizontal speed on both x and z below which the counterforce phase may start.
		/// </summary>
		private float stopVelocity = 0.3f;	// 감속시작 가속력.
		#endregion Velocity
		#region Control
		private float m_fThrottle;					// 스로틀.
		private float m_fYaw;						// 요.
		private float m_fRoll;						// 롤.
		private float m_fPitch;						// 피치.
		private float m_fCosValue;					// 카메라 전진방향에 따른 cos값.
		private float m_fSinValue;					// 카메라 전진방향에 따른 sin값.
		#endregion Control
		private float m_fCheckStopTime;				// 컨트롤 끊고 잼 체크할 시간.
		private float m_fSaveYaw;					// 기록 요.

		private float pitchForce;
		private float rollForce;
		private float pitchRotate;
		private float rollRotate;

		private float addPitchAngle;
		private float addRollAngle;

		/// <summary>
		/// The counterforce is lastVelocity times 0.1, applied for 3 seconds.
		/// </summary>
		private float reactionForce = 0.1f;				// 가속력에 의한 반작용 힘.
		private float duringReactionTime = 3f;			// 반작용이 유지되는 시간.

		// 바람.
		private float m_fWindForward;
		private float m_fWindRight;
		private float m_fWindUp;		// 오른쪽/위로 보이게 하고 싶은데 바람효과가 좀 이상하다.
		// 흔들림.
		private float m_fShakeTime;
		private float m_fShakeCheckTime;
		private float upDownTime;
		private float upDownCheckTime;
		private float leftLeverX;
		private float leftLeverY;
		private float rightLeverX;
		private float rightLeverY;

		private float startReactionTime;
		/// <summary>
		/// 0 after stick release, 1 while the counterforce is applied, 2 once it has run for
		/// duringReactionTime seconds; only a new release sets it back to 0.
		/// </summary>
		private int reactionState;
		private bool m_isCheckStop;				// 컨트롤 끊고 잼 체크 여부.
		/// <summary>
		/// Decided only on steps where all four levers are centered, and kept unchanged while the
		/// levers move.
		/// </summary>
		private bool isAbsolute;
		/// <summary>
		/// Makes UpDownDrone alternate between a push phase and a rest phase.
		/// </summary>
		private bool isWaitUpDownVelocity;
		private byte m_bMode;		// 비행 모드.

		// Use this for initialization
		void Start () {
			m_isCheckStop = false;							// 체크모드 비활성화.
			m_fWindForward = 0.0f;							// 전후 바람 없음.
			m_fWindRight = 0.0f;							// 좌우 바람 없음.
			m_fWindUp = 0.0f;								// 상하 바람 없음.
			m_fShakeTime = 1.0f;		// 최초 흔들림시간.

			m_Transform = transform;						// 트랜스폼 할당.
			m_vPrevVelocity = GetComponent<Rigidbody>().velocity;			// 이전프레임 힘 할당.

			m_PropTransform1 = Prop1.transform;
			m_PropTransform2 = Prop2.transform;
			m_PropTransform3 = Prop3.transform;
			m_PropTransform4 = Prop4.transform;
			// Volume stays zero until PropellerVolumeControl runs on a flight step.
			PropellerVolumeOff();

			// The camera and controller lookups wait for scene load in this coroutine;
			// ControlDynamics reads both.
			StartCoroutine(WaitLoadScene());
		}
		/// <summary>
		/// 드론 조종.
		/// </summary>
		private void FixedUpdate() {
			// 본 게임환경에서만.
			if (GlobalTutorial.instance.IsReady) return;
			// No dynamics run while GlobalTutorial reports IsReady.
			ControlDynamics();
		}

		/// <summary>
		/// 조종 설정.
		/// </summary>
		private void ControlDynamics() {
			// 비행이 아니면 루틴 나감.
			if (!GlobalTutorial.instance.IsFlight) {
				PropellerVolumeOff();
				// 게임 끝난 상태면 그대로 두지 않고 착륙.
				if (GlobalTutorial.instance.IsGameEnd) {
					// After game end, this constant 9.728 acceleration along the drone's local up
					// axis is the only force this method adds.
					m_Transform.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(0,9.728f,0), ForceMode.Acceleration);
				}
				return;
			}

			// 조종.
			leftLeverX = m_Controller.leftLever.LeverX;
			leftLeverY = m_Controller.leftLever.LeverY;

			rightLeverX = m_Controller.rightLever.LeverX;
			rightLeverY = m_Controller.rightLever.LeverY;

			if (m_Controller.IsTakeOff()) {	// 이륙 중일 때.
				// During takeoff the throttle lever is treated as 40, giving a throttle of (128 +
				// 40 × 0.9) × 0.07648 = 12.54272.
				leftLeverY = 40;
			}

			// 튜토리얼일 때 조종 방해.
			if (GlobalTutorial.instance.IsTutorialControl) {
				// Runs before throttle, yaw, pitch and roll are derived from the levers, so the
				// levers it zeroes are what take effect.
				ProcTutorialControl();
			}

			/// 스로틀.
			m_fThrottle = (128.0f + leftLeverY * 0.9f) * 0.07648f;

			/// 요.
			m_fYaw = leftLeverX * 0.01f;

			/// 피치.
			m_fPitch = rightLeverY * 1.28f;
			
			/// 롤.
			m_fRoll = rightLeverX * 1.28f;
			
			// 드론 사운드.
			PropellerVolumeControl();
			
			// 프로펠러.
			float fPropSynch = 45.0f + leftLeverY * 1.28f * 0.16f;
			// Props 1 and 4 turn one way and props 2 and 3 the other; at leftLeverY 40 each turns
			// 45 + 40 × 1.28 × 0.16 = 53.192 degrees per step.
			m_PropTransform1.Rotate(Vector3.up, fPropSynch);
			m_PropTransform2.Rotate(Vector3.up, -fPropSynch);
			m_PropTransform3.Rotate(Vector3.up, -fPropSynch);
			m_PropTransform4.Rotate(Vector3.up, fPropSynch);
			
			// 롤(roll) / 피치(pitch), 롤(roll) 각도 변화.
			pitchForce = m_fPitch * 0.05f;
			rollForce = m_fRoll * 0.05f;
			// pitchRotate and rollRotate are target tilt angles in degrees; rightLeverY 50 gives
			// 50 × 1.28 × 0.2222 = 14.2208.
			pitchRotate = rightLeverY * 1.28f * 0.2222f;
			rollRotate = rightLeverX * 1.28f * -0.2222f;
			
			float zeroAngle = 0;
			// 중앙 좌표에서 절대 모드로 컨트롤.

			if (leftLeverX == 0 & leftLeverY == 0 && rightLeverX == 0 && rightLeverY == 0) {
				if (m_Transform.position.x > 10.0f || m_Transform.position.x < -10.0f ||
				    m_Transform.position.z > 10.0f || m_Transform.position.z < -10.0f) {
					isAbsolute = true;
				} else {
					isAbsolute = false;
				}
			}

			if (isAbsolute) {
				// zeroAngle is the camera yaw minus the drone yaw; both the force pair and the
				// angle pair are rotated by it, so stick directions follow the camera view.
				zeroAngle = -m_Transform.eulerAngles.y + m_CameraTransform.eulerAngles.y;
				
				m_fCosValue = Mathf.Cos(zeroAngle * Mathf.Deg2Rad);
				m_fSinValue = Mathf.Sin(zeroAngle * Mathf.Deg2Rad);
				
				float fSwapValue = rollForce * m_fCosValue + pitchForce * m_fSinValue;
				float fSwapValue2 = pitchForce * m_fCosValue - rollForce * m_fSinValue;
				rollForce = fSwapValue;
				pitchForce = fSwapValue2;
				
				fSwapValue = rollRotate * m_fCosValue - pitchRotate * m_fSinValue;
				fSwapValue2 = pitchRotate * m_fCosValue + rollRotate * m_fSinValue;
				pitchRotate = fSwapValue2;
				rollRotate = fSwapValue;
			} else {		// 자기 방향에 맞춰 컨트롤.
				zeroAngle = -m_Transform.eulerAngles.y;
				
				m_fCosValue = Mathf.Cos(zeroAngle * Mathf.Deg2Rad);
				m_fSinValue = Mathf.Sin(zeroAngle * Mathf.Deg2Rad);
			}
			
			// 요(yaw).
			if (m_fYaw != 0) {
				// Yaw turns leftLeverX × 0.01 × 3 degrees per step, e.g. 0.3 degrees at leftLeverX
				// 10.
				m_Transform.Rotate(Vector3.up, m_fYaw * 3.0f);
			}

			Vector3 transformAngle = m_Transform.rotation.eulerAngles;
			// With no pitch or roll input the body levels itself, rotating back 17% of the
			// remaining tilt each step: an x angle of 350 gives pitchRotate 1.7, and an x angle of
			// 10 gives -1.7.
			if (m_fPitch == 0 && m_fRoll == 0) {
				if (transformAngle.x < -0.001f || transformAngle.x > 0.001f) {
					if (transformAngle.x > 180) {
						pitchRotate = 360 - transformAngle.x;
					} else {
						pitchRotate = -transformAngle.x;
					}
					pitchRotate *= 0.17f;
				}
				if (transformAngle.z < -0.001f || transformAngle.z > 0.001f) {
					if (transformAngle.z > 180) {
						rollRotate = 360 - transformAngle.z;
					} else {
						rollRotate = -transformAngle.z;
					}
					rollRotate *= 0.17f;
				}

				addPitchAngle = 0f;
				addRollAngle = 0f;

				// Drag 0.8 marks the first step after release; drag then rises to 1.6, the next
				// shake waits 3 seconds and the counterforce sequence restarts.
				if (GetComponent<Rigidbody>().drag == 0.8f) {
					GetComponent<Rigidbody>().drag = 1.6f;
					m_fShakeTime = 3;
					m_fShakeCheckTime = Time.time;
					reactionState = 0;
				} else if ((reactionState == 0 && (Mathf.Abs(GetComponent<Rigidbody>().velocity.x) < stopVelocity && Mathf.Abs(GetComponent<Rigidbody>().velocity.z) < stopVelocity))) {
					reactionState = 1;
					startReactionTime = Time.time;
				} else if (reactionState == 1) {
					// Pushes against the local velocity recorded while the stick was held, 0.1 per
					// unit, until duringReactionTime has passed.
					rollForce += -(lastVelocity.x * reactionForce);
					pitchForce += -(lastVelocity.z * reactionForce);
					if (Time.time - startReactionTime > duringReactionTime) {
						reactionState = 2;
					}
				}
				m_Transform.Rotate(new Vector3(pitchRotate, 0, rollRotate));
			} else {
				// Tilt eases toward the target at 30 degrees per second and snaps to it once both
				// axes are within 0.4 degrees.
				addPitchAngle += pitchRotate - addPitchAngle > 0 ? 30.0f * Time.deltaTime : -30.0f * Time.deltaTime;
				addRollAngle += rollRotate - addRollAngle > 0 ? 30.0f * Time.deltaTime : -30.0f * Time.deltaTime;
				if (Mathf.Abs(pitchRotate - addPitchAngle) > 0.4f || Mathf.Abs(rollRotate - addRollAngle) > 0.4f) {
					m_Transform.eulerAngles = new Vector3(addPitchAngle, transformAngle.y, addRollAngle);
				} else {
					m_Transform.eulerAngles = new Vector3(pitchRotate, transformAngle.y, rollRotate);
				}

				// Drag is lowered while steering; the value 0.8 is also the flag checked on
				// release.
				if (GetComponent<Rigidbody>().drag != 0.8f) {
					GetComponent<Rigidbody>().drag = 0.8f;
				}
				lastVelocity = m_Transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);
			}

			// 로컬 각도 제한.
			transformAngle = m_Transform.eulerAngles;
			// Euler angles run from 0 to 360, so values above 180 are folded: 350 reads as 10
			// degrees of tilt.
			float nPitchAngle = transformAngle.x > 180 ? 360 - transformAngle.x : transformAngle.x;
			float nRollAngle = transformAngle.z > 180 ? 360 - transformAngle.z : transformAngle.z;
			
			if (nPitchAngle > 20) {
				nPitchAngle = 20;
				// Tilt beyond 20 degrees is clamped on the same side: 30 becomes 20, and 300 (60
				// degrees the other way) becomes 340.
				transformAngle.x = transformAngle.x > 180 ? 340 : 20;
			}
			
			if (nRollAngle > 20) {				
				nRollAngle = 20;
				transformAngle.z = transformAngle.z > 180 ? 340 : 20;
			}
			
			m_Transform.eulerAngles = transformAngle;
			
			// 낙하 가속.
			float fDescentAccelPitch = 0f;
			float fDescentAccelRoll = 0f;
			// While sinking faster than 0.1, lift grows by 0.12 per degree of tilt on each axis;
			// 10 degrees adds 1.2, up to 2.4 at 20 degrees.
			if (GetComponent<Rigidbody>().velocity.y < -0.1f) {
				fDescentAccelPitch = nPitchAngle == 20 ? 2.4f : nPitchAngle * 0.12f;
				fDescentAccelRoll = nRollAngle == 20 ? 2.4f : nRollAngle * 0.12f;
			}

			// 흔들림.
			if ((m_fPitch != 0 || m_fRoll != 0 || transformAngle.x > 5 || transformAngle.z > 5)) {
				shakeVelocity = new Vector3(0, 0, 0);
				prevShakeVelocity = shakeVelocity;
			}
			else {
				if (Time.time - m_fShakeCheckTime > m_fShakeTime && !GlobalTutorial.instance.IsTutorialControl) {
					ShakeDrone ();
				}
				if (Time.time - upDownCheckTime > upDownTime && !GlobalTutorial.instance.IsTutorialControl) {
					UpDownDrone ();
				}
			}

			// Every force here is a relative acceleration: x is roll plus shake, y is throttle
			// plus descent lift plus bobbing, and z is pitch plus shake.
			GetComponent<Rigidbody>().AddRelativeForce(new Vector3(rollForce + shakeVelocity.x, m_fThrottle + fDescentAccelPitch + fDescentAccelRoll + shakeVelocity.y, pitchForce + shakeVelocity.z), ForceMode.Acceleration);
			
			// Saved so the next step can compute the velocity change used for sound pitch.
			m_vPrevVelocity = GetComponent<Rigidbody>().velocity;
		}

		void CheckStop()
		{
			if(m_Controller.leftLever.LeverY <= 5) {
			}
			// Clears the stop-check flag and cancels every pending Invoke on this component.
			m_isCheckStop = false;
			CancelInvoke();
		}

		void OnCollisionEnter(Collision collision)
		{
		}

		// 튜토리얼을 위한 제한.
		// 원래 Control에서 해줘야 하지만 Stub에서..잡아준다..ㅠㅠㅠㅠㅠ
		private void ProcTutorialControl() {
			// Depending on the tutorial step, all levers but one are zeroed; steps not listed pass
			// every input through unchanged.
			switch (GlobalTutorial.instance.TutorialStep) {
			case 1:		// 스로틀.
			case 4:
			case 5:
			case 6:
			case 7:
			case 10:
			case 11:
			case 13:
			case 17:
				// Only leftLeverY, the throttle lever, stays live.
				m_fRoll = 0f;
				m_fPitch = 0f;
				m_fYaw = 0f;
				leftLeverX = 0;
				rightLeverY = 0;
				rightLeverX = 0;
				break;
			case 2:		// 롤.
			case 9:
			case 14:
			case 16:
				// Only rightLeverY, which drives pitch, stays live; with leftLeverY zeroed, the
				// throttle still works out to 128 × 0.07648 = 9.78944.
				m_fRoll = 0f;
				m_fYaw = 0f;
				m_fThrottle = 0f;
				leftLeverY = 0;
				leftLeverX = 0;
				rightLeverX = 0;
				break;
			case 3:
			case 8:
				// Only rightLeverX, which drives roll, stays live.
				m_fPitch = 0f;
				m_fYaw = 0f;
				m_fThrottle = 0f;
				leftLeverY = 0;
				leftLeverX = 0;
				rightLeverY = 0;
				break;
			case 15:	// 요.
				// Only leftLeverX, which drives yaw, stays live.
				m_fRoll = 0f;
				m_fPitch = 0f;
				m_fThrottle = 0f;
				leftLeverY = 0;
				rightLeverY = 0;
				rightLeverX = 0;
				break;
			}
		}
		/// <summary>
		/// 드론 프로펠러 사운드 조절.
		/// </summary>
		private void PropellerVolumeControl() {
			// The base pitch follows the throttle: leftLeverY 40 gives 1 + 40 × 0.9 × 0.00167 =
			// 1.06012, and the tilt levers add their absolute values.
			float fPropSynch = 1.0f + leftLeverY * 0.9f * 0.00167f;
			float fPropPitchValueRoll = rightLeverY * 0.9f * 0.0022f;
			float fPropPitchValuePitch = rightLeverX * 0.9f * 0.0022f;
			fPropPitchValueRoll = Mathf.Abs(fPropPitchValueRoll);
			fPropPitchValuePitch = Mathf.Abs(fPropPitchValuePitch);

			// Restores the volume from the zero that PropellerVolumeOff sets.
			if (Prop1.GetComponent<AudioSource>().volume == 0) {
				Prop1.GetComponent<AudioSource>().volume = 1f;
				Prop2.GetComponent<AudioSource>().volume = 1f;
				Prop3.GetComponent<AudioSource>().volume = 1f;
				Prop4.GetComponent<AudioSource>().volume = 1f;
			}
			
			Vector3 accVelocity = GetComponent<Rigidbody>().velocity - m_vPrevVelocity;
			// A per-step velocity change beyond 1.2 on x lowers the pitch instead: a change of 2.0
			// gives 1 − (2.0 − 1.2) × 0.3 = 0.76. The x check takes precedence over z.
			if (accVelocity.x > 1.2f || accVelocity.x < -1.2f) {
				float fTemp = Mathf.Abs(accVelocity.x);
				fTemp -= 1.2f;
				fTemp *= 0.3f;
				fPropPitchValuePitch = 1.0f - fTemp;
				Prop1.GetComponent<AudioSource>().pitch = fPropPitchValuePitch;
				Prop2.GetComponent<AudioSource>().pitch = fPropPitchValuePitch;
				Prop3.GetComponent<AudioSource>().pitch = fPropPitchValuePitch;
				Prop4.GetComponent<AudioSource>().pitch = fPropPitchValuePitch;
			} else if (accVelocity.z > 1.2f || accVelocity.z < -1.2f) {
				float fTemp = Mathf.Abs(accVelocity.z);
				fTemp -= 1.2f;
				fTemp *= 0.3f;
				fPropPitchValueRoll = 1.0f - fTemp;
				Prop1.GetComponent<AudioSource>().pitch = fPropPitchValueRoll;
				Prop2.GetComponent<AudioSource>().pitch = fPropPitchValueRoll;
				Prop3.GetComponent<AudioSource>().pitch = fPropPitchValueRoll;
				Prop4.GetComponent<AudioSource>().pitch = fPropPitchValueRoll;
			} else {
				// In steady flight, the pitch is the throttle pitch plus both tilt contributions,
				// set on all four sources.
				Prop1.GetComponent<AudioSource>().pitch = fPropSynch;
				Prop2.GetComponent<AudioSource>().pitch = fPropSynch;
				Prop3.GetComponent<AudioSource>().pitch = fPropSynch;
				Prop4.GetComponent<AudioSource>().pitch = fPropSynch;
				Prop1.GetComponent<AudioSource>().pitch += fPropPitchValueRoll;
				Prop2.GetComponent<AudioSource>().pitch += fPropPitchValueRoll;
				Prop3.GetComponent<AudioSource>().pitch += fPropPitchValueRoll;
				Prop4.GetComponent<AudioSource>().pitch += fPropPitchValueRoll;
				Prop1.GetComponent<AudioSource>().pitch += fPropPitchValuePitch;
				Prop2.GetComponent<AudioSource>().pitch += fPropPitchValuePitch;
				Prop3.GetComponent<AudioSource>().pitch += fPropPitchValuePitch;
				Prop4.GetComponent<AudioSource>().pitch += fPropPitchValuePitch;
			}
		}
		/// <summary>
		/// 드론 프로펠러 사운드 Off.
		/// </summary>
		private void PropellerVolumeOff() {
			Prop1.GetComponent<AudioSource>().volume = 0f;
			Prop2.GetComponent<AudioSource>().volume = 0f;
			Prop3.GetComponent<AudioSource>().volume = 0f;
			Prop4.GetComponent<AudioSource>().volume = 0f;
		}
		/// <summary>
		/// 컨트롤 초기
		/// </summary>
		public void InitControl() {
			m_fSaveYaw = 0f;
		}

		public void DroneStop()
		{
		}
		
		/// <summary>
		/// 드론 흔들기
		/// </summary>
		private void ShakeDrone() {
			// Adds a random sideways push of up to 0.12 on x and z, held until the next shake 3 to
			// 5 seconds later; the y component is left to UpDownDrone.
			float shakeValueX = Random.value * 2 - 1;
			float shakeValueZ = Random.value * 2 - 1;
			shakeVelocity.x = shakeValueX * 0.12f;
			shakeVelocity.z = shakeValueZ * 0.12f;
			m_fShakeCheckTime = Time.time;
			m_fShakeTime = Random.Range(3f, 5f);
			prevShakeVelocity.x = shakeVelocity.x;
			prevShakeVelocity.z = shakeVelocity.z;
		}
		public void FindDroneChild() {
			FindChild(transform);
		}
		/// <summary>
		/// Searches depth-first over the whole hierarchy; each child named PropGuard overwrites the
		/// field, so the last one in visit order wins.
		/// </summary>
		private void FindChild(Transform trans) {
			if (trans.name.Equals("PropGuard")) {
				m_PropGuard = trans.gameObject;
			}
			foreach (Transform child in trans) {
				FindChild (child);
			}
		}
		private void UpDownDrone() {
			upDownCheckTime = Time.time;
			// After a push, y returns to zero for 2.5 to 3 seconds. After a rest, a push lasting 1
			// to 1.7 seconds goes up by 0.14 to 0.22 if the last push was downward, and otherwise
			// slightly down. Consecutive pushes therefore alternate direction.
			if (isWaitUpDownVelocity) {
				isWaitUpDownVelocity = false;
				shakeVelocity.y = 0;
				upDownTime = Random.Range(2.5f, 3f);
			}
			else {
				upDownTime = Random.Range(1f, 1.7f);
				if(prevShakeVelocity.y < 0){
					shakeVelocity.y = Random.Range(0.14f, 0.22f);
				}
				else{
					shakeVelocity.y = Random.Range(-0.05f, -0.1f);
				}
				isWaitUpDownVelocity = true;
				prevShakeVelocity.y = shakeVelocity.y;
			}
		}
		IEnumerator WaitLoadScene() {
			// 불러오기 대기.
			while (true) {
				// Polls every 0.1 seconds until the global scene-load flag is set.
				yield return new WaitForSeconds(0.1f);
				if (Global.GlobalInstance.Instance.IsSceneLoadComplete) break;
			}
			
			// 카메라 로드.
			m_CameraTransform = GameObject.Find("MainCamera").transform;
			
			// 컨트롤러 로드.
			m_Controller = GameObject.Find("UI Root").transform.FindChild("Tutorial(Clone)").FindChild("Simulator Control").GetComponent<SimulatorController>();
		}
	}
}
