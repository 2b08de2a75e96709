/*
 * Pans a guild battle camera along world X with one-finger drags, adds inertia after release, and
 * focuses on a tapped player. On Began, Update records the start point and any touched player. On
 * Moved it drags the camera and cancels the tap once total movement reaches 2 units. On Ended it
 * either focuses the tapped player or starts the glide. Positions stay between fMinX and fMaxX;
 * the info view sets x to fBattleInfoX, outside that range, and Update ignores input while it is
 * active.
 */
using StansAssets.Animation;
using UnityEngine;

public class GuildBattleCamera : MonoBehaviour
{
	public enum CameraType
	{
		BattleUI = 0,
		BattleInfoUI = 1
	}

	private float fMinX;

	private float fBattleInfoX = -30f;

	private float fMaxX = 62f;

	private GuildBattleCamera.CameraType currentType;

	private string _cameraString = string.Empty;

	private Vector3 dragOrigin;

	private bool isDragging;

	private bool isScroll;

	private float dragSpeed = 3f;

	private float scrollMoveX;

	private float lastMoveX;

	private float totalMoveX;

	private string szMyHouseClick = string.Empty;

	private Vector3 vPickPos = Vector3.zero;

	/// <summary>
	/// Setting the type snaps camera x at once: to fMinX (0 unless changed) for BattleUI, or to -30
	/// for BattleInfoUI.
	/// </summary>
	public GuildBattleCamera.CameraType CurrentCameraType
	{
		get
		{
			return currentType;
		}
		set
		{
			currentType = value;
			switch (currentType)
			{
			case GuildBattleCamera.CameraType.BattleUI:
			{
				Vector3 position = base.transform.position;
				position.x = fMinX;
				base.transform.position = position;
				break;
			}
			case GuildBattleCamera.CameraType.BattleInfoUI:
			{
				Vector3 position = base.transform.position;
				position.x = fBattleInfoX;
				base.transform.position = position;
				break;
			}
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (currentType == GuildBattleCamera.CameraType.BattleInfoUI)
		{
			return;
		}
		// Ignores touches while the guild battle UI is open on a state other than Main or
		// PlayerInfo.
		if (UIGuildBattle.GetActive() && UIGuildBattle.GetInst().CurrentUIState != UIGuildBattle.BattleUIState.Main && UIGuildBattle.GetInst().CurrentUIState != UIGuildBattle.BattleUIState.PlayerInfo)
		{
			return;
		}
		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				totalMoveX = 0f;
				lastMoveX = 0f;
				isScroll = false;
				Touch touch = Input.GetTouch(0);
				vPickPos.Set(touch.position.x, touch.position.y, 0f);
				dragOrigin = vPickPos;
				if (!CFunc.IsUITouch(vPickPos))
				{
					iTween.Stop(base.gameObject);
					RaycastHit hitInfo;
					if (CFunc.IsGuildBattlePlayerTouch(Input.mousePosition, out hitInfo))
					{
						szMyHouseClick = hitInfo.transform.parent.name;
					}
				}
			}
			else if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				Touch touch = Input.GetTouch(0);
				vPickPos.Set(touch.position.x, touch.position.y, 0f);
				Vector3 touchWorldPos = Camera.main.ScreenToWorldPoint(vPickPos);
				Vector3 originWorldPos = Camera.main.ScreenToWorldPoint(dragOrigin);
				Vector3 dragDelta = touchWorldPos - originWorldPos;
				// The camera moves opposite the finger. dragOrigin is reset each frame, so each
				// delta covers only one frame.
				lastMoveX = 0f - dragDelta.x;
				if (lastMoveX != 0f)
				{
					Vector3 translation = new Vector3(lastMoveX, 0f, 0f);
					base.transform.Translate(translation, Space.World);
					base.transform.position = MovePosMinMax(base.transform.position);
					totalMoveX += lastMoveX;
				}
				if (Mathf.Abs(totalMoveX) >= 2f)
				{
					szMyHouseClick = string.Empty;
				}
				dragOrigin = vPickPos;
			}
			else if (Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				totalMoveX = 0f;
				Touch touch = Input.GetTouch(0);
				vPickPos.Set(touch.position.x, touch.position.y, 0f);
				if (!CFunc.IsUITouch(vPickPos))
				{
					RaycastHit releaseHit;
					if (szMyHouseClick != string.Empty && CFunc.IsGuildBattlePlayerTouch(Input.mousePosition, out releaseHit))
					{
						if (releaseHit.transform.parent.name.Equals(szMyHouseClick))
						{
							string playerName = releaseHit.transform.parent.name;
							// The player number is the name after its first five characters. A
							// shorter name makes Substring throw, and a non-numeric rest makes
							// int.Parse throw.
							int playerNumber = int.Parse(playerName.Substring(5));
							MoveTargetCharacter(releaseHit.transform.parent);
							if (UIGuildBattle.GetActive())
							{
								UIGuildBattle.GetInst().TouchPlayer(playerNumber);
							}
						}
					}
					else if (Mathf.Abs(lastMoveX) != 0f)
					{
						scrollMoveX = 0f;
						isScroll = true;
					}
				}
				else if (Mathf.Abs(lastMoveX) != 0f)
				{
					scrollMoveX = 0f;
					isScroll = true;
				}
			}
		}
		// Each inertia frame moves by lastMoveX, shrunk toward zero by scrollMoveX, which grows by
		// 0.01 per frame. The glide stops when the sign would flip. Starting at 0.05, the steps
		// are 0.05, 0.04 and 0.02; then 0.02 - 0.03 < 0 ends it.
		if (isScroll)
		{
			float inertiaMoveX = lastMoveX;
			if (inertiaMoveX < 0f)
			{
				inertiaMoveX += scrollMoveX;
				if (inertiaMoveX > 0f)
				{
					isScroll = false;
					return;
				}
			}
			else
			{
				inertiaMoveX -= scrollMoveX;
				if (inertiaMoveX < 0f)
				{
					isScroll = false;
					return;
				}
			}
			scrollMoveX += 0.01f;
			Vector3 inertiaTranslation = new Vector3(inertiaMoveX, 0f, 0f);
			lastMoveX = inertiaMoveX;
			base.transform.Translate(inertiaTranslation, Space.World);
			base.transform.position = MovePosMinMax(base.transform.position);
		}
		_cameraString = "camera Pos =>" + Camera.main.transform.position;
	}

	/// <summary>
	/// Out-of-range x is placed 0.05 inside the bound. With the defaults, -1 becomes 0.05 and 70
	/// becomes 61.95.
	/// </summary>
	private Vector3 MovePosMinMax(Vector3 vPos)
	{
		if (vPos.x < fMinX)
		{
			vPos.x = fMinX + 0.05f;
		}
		if (vPos.x > fMaxX)
		{
			vPos.x = fMaxX - 0.05f;
		}
		return vPos;
	}

	private void touchMove()
	{
	}

	/// <summary>
	/// Clamps the target x exactly to the bounds and tweens there over 1.5 s. A new touch outside
	/// the UI calls iTween.Stop, which cancels the tween.
	/// </summary>
	public void MoveTargetCharacter(Transform characterPos)
	{
		float targetX = Mathf.Max(characterPos.position.x, fMinX);
		targetX = Mathf.Min(targetX, fMaxX);
		Vector3 position = base.gameObject.transform.position;
		position.x = targetX;
		iTween.MoveTo(base.gameObject, iTween.Hash("position", position, "time", 1.5f));
	}
}
