/*
 * Each frame, closes the battle info panel and disables its button while the game mode is RunReady
 * or Run, and re-enables the button in other modes. In fixed steps, rotates the object about its
 * local x axis while running or when isToolMove is set.
 */
using UnityEngine;

public class ZoneSetting : MonoBehaviour
{
	public GameObject BeforeBattleTrigger;

	public bool isToolMove;

	public float moveSpeed = 1f;

	public Transform[] HeroSp = new Transform[4];

	private void Start()
	{
	}

	private void Update()
	{
		if (CFunc.eGameMode == EUtil.GameMode.RunReady || CFunc.eGameMode == EUtil.GameMode.Run)
		{
			if (UIBattleInfo.GetActive())
			{
				UIBattleInfo.SetActive(false);
			}
			// The state is checked first, so isEnabled is written only when it changes.
			if (CFunc.GetHUDC().Battleinfobtn.GetComponent<UIButton>().isEnabled)
			{
				CFunc.GetHUDC().Battleinfobtn.GetComponent<UIButton>().isEnabled = false;
			}
		}
		else if (!CFunc.GetHUDC().Battleinfobtn.GetComponent<UIButton>().isEnabled)
		{
			CFunc.GetHUDC().Battleinfobtn.GetComponent<UIButton>().isEnabled = true;
		}
	}

	private void FixedUpdate()
	{
		if (CFunc.eGameMode == EUtil.GameMode.Run || isToolMove)
		{
			// The minus sign reverses the direction; with moveSpeed 1 the object turns 1 degree
			// per second.
			base.transform.Rotate(Vector3.right, moveSpeed * -1f * Time.deltaTime);
		}
	}
}
