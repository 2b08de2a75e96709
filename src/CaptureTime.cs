/*
 * Plays out a timed capture result for the mob held in CheckClickMob, then removes itself. Init
 * places the object and scales it to the mob's size, and Update counts time each frame. On success
 * the mob is killed 0.5 s before the lifetime ends, with a drop effect, HUD card and removal from
 * the battle; on failure a fail effect appears at the end. When the lifetime is reached the camera
 * plays its return clip and the object destroys itself.
 */
using UnityEngine;

public class CaptureTime : MonoBehaviour
{
    /// <summary>
    /// Seconds until the end step runs; the success kill fires 0.5 s earlier.
    /// </summary>
    public float m_fLifeTime = 0.1f;
    protected float m_fTime_cur = 0f;

	bool _isS = false, isFirst = false;
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// CheckClickMob must already be set, since its size scales this object; the object sits 0.3
    /// above vPos and 1 lower on z.
    /// </summary>
    public void Init(Vector3 vPos, bool _s)
    {
		_isS = _s;
		
        this.transform.position = new Vector3(vPos.x, vPos.y + 0.3f, vPos.z - 1f);

        float fScale = SingletonMono<Managers>.I.Mob.CheckClickMob.Stat.MyData.Size;
        CFunc.ReLocalScale(transform.gameObject, fScale);
    }

    void Update()
    {
        m_fTime_cur += Time.deltaTime;
		//다이얼로그 나오기전에 상대방을 죽인다.
		if(m_fLifeTime - 0.5f <= m_fTime_cur && _isS &&!isFirst){
			SingletonMono<Managers>.I.Mob.CheckClickMob.Stat.HP = 0;
			SingletonMono<Managers>.I.Mob.CheckClickMob.Stat.BeforeHP = 0;
			SingletonMono<Managers>.I.Mob.CheckClickMob.IsDie = true;
			SingletonMono<Managers>.I.Mob.NowBattleDropHero.Add(SingletonMono<Managers>.I.Mob.CheckClickMob);
			// Rating 3 or lower spawns the scap effect, higher ratings scap_s.
			if(SingletonMono<Managers>.I.Mob.CheckClickMob.Stat.MyData.Rating <= 3)
			{
                    GameObject goBubble = (GameObject)Instantiate(Resources.Load("Effect/scap"));
                    goBubble.name = "scap";
                    goBubble.GetComponent<SpawnEffect>().InitEnemy(SingletonMono<Managers>.I.Mob.CheckClickMob, SingletonMono<Managers>.I.Mob.CheckClickMob.transform.parent.position);
			}
			else
			{
                    GameObject goBubble = (GameObject)Instantiate(Resources.Load("Effect/scap_s"));
                    goBubble.name = "scap_s";
                    goBubble.GetComponent<SpawnEffect>().InitEnemy(SingletonMono<Managers>.I.Mob.CheckClickMob, SingletonMono<Managers>.I.Mob.CheckClickMob.transform.parent.position);
            }
			// The card and enemy-list updates read the mob, so they come before Delete and
			// Destroy.
			CFunc.GetHUDC().SetCard(SingletonMono<Managers>.I.Mob.CheckClickMob.gameObject);
			SingletonMono<Managers>.I.Mob.OneDeleteNowBattleEnemy(SingletonMono<Managers>.I.Mob.CheckClickMob);
			//복사한 오브젝트를 디스트로이한다.
			SingletonMono<Managers>.I.Mob.CheckClickMob.Delete();
			Destroy(SingletonMono<Managers>.I.Mob.CheckClickMob.gameObject);
			//포획바 다시 켜준다
			CFunc.ActiveAllCapture(true);
			isFirst = true;
		}
        if (m_fLifeTime <= m_fTime_cur)
        {
			//다이얼로그가 사라질 시간이 되었는데 isFirst인 상태가 아니고, CheckClickMob이 Null이 아니라면 
			if(!_isS&&!isFirst&&SingletonMono<Managers>.I.Mob.CheckClickMob != null){
				
				GameObject goBubble = (GameObject)Instantiate(Resources.Load("Effect/hunt_fail"));
                goBubble.name = "hunt_fail";
                Vector3 vPosi = SingletonMono<Managers>.I.Mob.CheckClickMob.transform.parent.position;
                vPosi.y = vPosi.y + 0.3f;
                goBubble.transform.localPosition = vPosi;

                //포획바 다시 켜준다
                CFunc.ActiveAllCapture(true);
				isFirst = true;
			}
			
            //  카메라 원래 위치로 하고, 뺏던 핸들러들 원래대로 돌려놓는다.
            GameObject camera = Camera.main.gameObject;
            if (camera != null && camera.GetComponent<Animation>() != null)
            {
                // The return clip is found by name: a current clip "zoom" looks for "zoom_return",
                // and if none matches the current clip is played again.
                string strAniName = camera.GetComponent<Animation>().clip.name + "_return";
                foreach (AnimationState ani in camera.GetComponent<Animation>())
                {
                    if (strAniName.Equals(ani.clip.name))
                    {
                        camera.GetComponent<Animation>().clip = ani.clip;
                        break;
                    }
                }
                camera.GetComponent<Animation>().Play();
            }
            
            // Destroying this object stops further Updates, so the end step runs once.
            Destroy(transform.gameObject);
        }
    }
}
