/*
 * Shows a team stats panel with localized labels and a five-point radar chart. The Inst getter
 * creates the panel from the UI/UITeamInfo resource, and OnEnable records it in s_inst. Awake
 * clones the scene's InfoValue/Stats object as Stats2, Start fills the label texts, and Open
 * builds the chart mesh under InfoValue through SetValueInfo and CreateMesh. OnDisable removes
 * both generated objects and clears s_inst, so SetActive(false) tears down everything the panel
 * made.
 */
using UnityEngine;

public class UITeamInfo : MonoBehaviour {

	private static UITeamInfo s_inst = null;

	public UISprite spRank;
	public UILabel lbHp;
	public UILabel lbAttack;
	public UILabel lbDefence;
	public UILabel lbSkillRe;
	public UILabel lbHpRe;
	public UILabel SkillInfo1;
	public UILabel SkillInfo2;

	/// <summary>
	/// Generated chart object; it is replaced on each Open and removed in OnDisable.
	/// </summary>
	private GameObject myObject;
	private GameObject stat;
	/// <summary>
	/// Scratch vertex buffer for CreateMesh, one slot per stat in the order hp, attack, defence,
	/// hpre, skillre.
	/// </summary>
	private  Vector3[] nodePos = new Vector3[5];

	//======================================
	// インスタンス
	//======================================
	private static UITeamInfo Inst {

		// Creating the prefab fires OnEnable, which sets s_inst, so the new instance is returned.
		get {
			if ( s_inst == null) {
				GameObject obj = (GameObject)GameObject.Instantiate (Resources.Load ("UI/UITeamInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				obj.name = "UITeamInfo";
				CFunc.UIChildAttach (obj);
				obj.gameObject.transform.localPosition = Vector3.zero;
				obj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	/// <summary>
	/// Unlike Inst, this never creates the panel and returns null when none exists.
	/// </summary>
	public static UITeamInfo GetInst( ){
		return s_inst;
	}
	void OnEnable(){
		s_inst = this;
	}
	void OnDisable(){
		if (myObject != null) {
			DestroyImmediate (myObject);		// DestroyImmediateにして即時削除しないとオブジェクトが残る！
		}
		if (stat != null) {
			DestroyImmediate (stat);			// DestroyImmediateにして即時削除しないとオブジェクトが残る！
		}

		s_inst = null;
		Resources.UnloadUnusedAssets();
	}

	public static bool GetActive(){
		if (s_inst == null) {
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}
	/// <summary>
	/// Passing true creates the panel if needed but does not call Open; passing false destroys any
	/// existing panel rather than just hiding it.
	/// </summary>
	public static void SetActive( bool bActive ){
		UITeamInfo ap = null;
		if (bActive) {
			ap = Inst;
		} else {
			ap = s_inst;
			if( ap ){
				// SetActiveの後、Destroy()しないとInvalid()エラーになる！
				if (ap.gameObject.activeSelf) {
					ap.gameObject.SetActive(false);
				}

				GameObject.Destroy (ap.gameObject);
			}
		}
	}
	void Awake () {
		// Requires a scene object named InfoValue with a Stats child, otherwise this throws.
		// SetValueInfo later scales and places the clone.
		Transform status = GameObject.Find ("InfoValue").transform.FindChild("Stats");
		stat = GameObject.Instantiate (status.gameObject);
		stat.transform.parent = GameObject.Find ("InfoValue").transform;
		stat.name = "Stats2";
	}

	void Start () {
		InitString();
	}
	
	void Update () {
	}

	//======================================
	// 文字列を初期化
	//======================================
	private void InitString(){

		Transform label;

		label = this.transform.FindChild ("DetailTop").FindChild ("topname");
		label.GetComponent<UILabel> ().text = LangData.Get ("Text_1174");

		Transform tranStat = transform.FindChild ("Stat");
		label = tranStat.FindChild ("StatLabel");
		label.GetComponent<UILabel> ().text = LangData.Get ("Text_141");

		label = tranStat.FindChild ("Text0");
		label.GetComponent<UILabel> ().text = LangData.Get ("Text_99");

		label = tranStat.FindChild ("Text1");
		label.GetComponent<UILabel> ().text = LangData.Get ("Text_100");

		label = tranStat.FindChild ("Text2");
		label.GetComponent<UILabel> ().text = LangData.Get ("Text_101");

		label = tranStat.FindChild ("Text3");
		label.GetComponent<UILabel> ().text = LangData.Get ("Text_1179");

		label = tranStat.FindChild ("Text4");
		label.GetComponent<UILabel> ().text = LangData.Get ("Text_758");

		label = this.transform.FindChild ("Skill").FindChild ("StatLabel");
		label.GetComponent<UILabel> ().text = LangData.Get ("Text_1179");

		label = this.transform.FindChild ("Grade").FindChild ("StatLabel");
		label.GetComponent<UILabel> ().text = LangData.Get ("Text_1181");

		label = this.transform.FindChild ("ExitBtn").FindChild ("Label");
		label.GetComponent<UILabel> ().text = LangData.Get ("Text_490");
	}

	//======================================
	// ボタンイベント
	//======================================
	public void OnButtonClick () {
		// Any other button wired to this handler is ignored.
		if( UIButton.current.name.Equals("ExitBtn") ){
			CFunc.GetUICM().SetUICommand( UIManager.UICommand.TeamSetting, EUtil.MainUIMode.TopMenu);
		}
	}

	/// <summary>
	/// Call this after creation; each call rebuilds the chart from scratch.
	/// </summary>
	public void Open(){
		SetSkillInfo ();
		SetValueInfo ();
	}

	private void SetSkillInfo(){

		SkillInfo1.text = LangData.Get ("Text_1182");
		SkillInfo2.text = LangData.Get ("Text_1183");

	}

	private void SetValueInfo(){

		if (stat.activeSelf == false) {
			stat.SetActive(true);
		}

		float hraio = 480.0f / Screen.width;
		float vraio = 800.0f / Screen.height;

		Vector3 scale = new Vector3(0.35f, 0.35f, 0.35f);
		stat.transform.localScale = new Vector3(scale.x, scale.y, scale.z);
		// The mesh object below uses the same x and y with z -2.0, one unit away from the stats
		// clone.
		stat.transform.localPosition = new Vector3 (-3.2f, -9.9f, -1.0f);

		if (myObject != null) {
			DestroyImmediate (myObject);		// DestroyImmediateにして即時削除しないとオブジェクトが残る！
		}

		int windingOrder = 0;
		float attack = 0;
		float defence = 0;
		float hp = 0;
		float hpre = 0;
		float skillre = 0f;

		lbHp.text = hp.ToString ();
		lbAttack.text = attack.ToString ();
		lbDefence.text = defence.ToString ();
		lbHpRe.text = hpre.ToString ();
		lbSkillRe.text = skillre.ToString ();

		myObject = new GameObject ();
		myObject.name = "PolygonTeamInfo";
		Mesh mesh = new Mesh ();
		MeshFilter meshFilter = myObject.AddComponent<MeshFilter> ();
		MeshRenderer meshRenderer = myObject.AddComponent<MeshRenderer> ();

		float total = (attack / 180) + (defence / (28)) + (hp / (800 * 0.8f)) + (hpre / 6) + (skillre / 6);

		// windingOrder 0 selects the forward triangle order in CreateMesh.
		mesh = CreateMesh (windingOrder, hp, attack, defence, hpre, skillre);

		Material mat = Resources.Load (CFunc.SetString("Material/uivalue")) as Material;
		meshRenderer.material = mat;
		meshFilter.mesh = mesh;

		myObject.transform.parent = GameObject.Find ("InfoValue").transform;
		myObject.transform.localPosition = new Vector3 (-3.2f, -9.9f, -2.0f);
		// The 180-degree Y rotation flips x in the parent's space, so the attack vertex, built at
		// negative x, ends up at positive x.
		myObject.transform.localRotation = Quaternion.Euler(0, 180, 0);
	}

	/// <summary>
	/// Maps each stat onto its own pentagon axis as value/max times the axis endpoint, capped at
	/// that endpoint. Example: hp 48000 of 96000 puts node 0 at (0, 0.85), and any hp of 96000 or
	/// more sits at 1.7.
	/// </summary>
	private Mesh CreateMesh( int num, float hp, float attack, float defence, float hpre, float skillre ){
		float attack_max = 9000;
		float defence_max = 1400;
		float hp_max = 96000;
		float hpre_max = 6 * 25;   // 150
		float skillre_max = 6 * 25; // 150

		// HP
		float vx = 1.7f * (float)hp / ((float)hp_max);
		if (vx > 1.7f) {
			vx = 1.7f;
		}

		nodePos [0] = new Vector3 (0, vx, 0);


		// 攻撃力
		float xa = -1.6f* attack / attack_max;
		if (xa < - 1.6f ) {
			xa = - 1.6f;
		}
		float ya = 0.55f* attack / attack_max;
		if (ya > 0.55f ) {
			ya = 0.55f;
		}
		nodePos [1] = new Vector3 (xa, ya, 0);

		float xd = -1.0f * defence / defence_max;
		if (xd < -1) {
			xd = -1;
		}
		float yd = -1.3f * defence / defence_max;
		if (yd < -1.3f) {
			yd = -1.3f;
		}

		nodePos [2] = new Vector3 (xd, yd, 0);

		float xh = 1.0f * hpre / (float)hpre_max;
		if (xh > 1.0f) {
			xh = 1.0f;
		}
		float yh = -1.3f * hpre / (float)hpre_max;
		if (yh < -1.3f) {
			yh = -1.3f;
		}
		nodePos [3] = new Vector3 (xh, yh, 0);

		float xs = 1.6f * skillre / (float)skillre_max;
		if (xs > 1.6f) {
			xs = 1.6f;
		}
		float ys = 0.55f * skillre / (float)skillre_max;
		if (ys > 0.55f) {
			ys = 0.55f;
		}

		nodePos [4] = new Vector3 (xs, ys , 0);

		Mesh mesh = new Mesh ();

		// Copies the shared buffer so the mesh gets its own array.
		Vector3[] nodes = new Vector3[nodePos.Length];
		for (int i = 0; i < nodePos.Length; i++) {
			nodes [i] = nodePos [i];
		}

		//各頂点のuvを設定
		Vector2[] mUv = new Vector2[nodes.Length];
		// Nodes 0, 2 and 4 get UV (0,0); nodes 1 and 3 get (1,1).
		for (int i = 0; i < nodes.Length; i++) {
			if (i % 2 == 0) {
				mUv [i] = new Vector2 (0f, 0f);
			} else {
				mUv [i] = new Vector2 (1.0f, 1.0f);
			}
		}

		int v1 = 0;
		int v2 = 0;
		int v3 = 0;
		// A fan over n vertices has n - 2 triangles, so 5 nodes give 3 triangles and 9 indices.
		int[] mIndice = new int[3 * (nodes.Length - 2)];

		// num 0 yields (0,1,2), (0,2,3), (0,3,4). Any other value walks down from the last vertex,
		// giving (0,4,3), (0,3,2), (0,2,1), the opposite winding, which flips the side that faces
		// front.
		if (num == 0) {
			v1 = 0;
			v2 = 1;
			v3 = 2;
			for (int i = 0; i < mIndice.Length; i = i + 3) {
				mIndice [i] = v1;
				mIndice [i + 1] = v2;
				mIndice [i + 2] = v3;
				v2++;
				v3++;
			}
		} else {
			v1 = 0;
			v2 = nodes.Length - 1;
			v3 = nodes.Length - 2;
			for (int i = 0; i < mIndice.Length; i = i + 3) {
				mIndice [i] = v1;
				mIndice [i + 1] = v2;
				mIndice [i + 2] = v3;
				v2--;
				v3--;
			}
		}
		mesh.vertices = nodes;
		mesh.uv = mUv;
		mesh.triangles = mIndice;

		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();

		mesh.name = "MyMesh";
		return mesh;
	}

}
