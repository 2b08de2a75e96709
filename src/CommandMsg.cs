/*
 * Describes one PvP battle action and turns it into JSON text. An ActionCommand names the attacker
 * slot and action type. It lists one ActionTarget per targeted slot, each with damage, critical
 * and miss lists, plus the slots that receive an added buff and HP and MP values. ToString builds
 * a SocketJSONObject tree from these fields and returns its text. Clear resets an instance so it
 * can be filled again while keeping its lists.
 */
using System.Collections.Generic;


/// <summary>
/// These are the per-target results of one action. ToString writes the three lists out as separate
/// arrays in their own order, and this class does not tie their lengths together.
/// </summary>
public class ActionTarget
{
	public EUtil.MobSlot	targetSlot;
	public List<float>		Damage;
	public List<bool>		Cri;
	public List<bool>		Miss;
	
	public ActionTarget() {
		targetSlot	= EUtil.MobSlot.None;
		Damage		= new List<float>();
		Cri			= new List<bool>();
		Miss		= new List<bool>();
	}
}

public class ActionCommand
{

	public EUtil.MobSlot			attackerSlot;
	public EUtil.PvpActionType		actionType;
	public bool						targetEnemy;
	public bool						attackBuffApply;
	public List<ActionTarget>		targetSlotList;

	public bool							addBuffApply;
	public bool							addBuffTargetEnemy;
	public List<EUtil.MobSlot>			addBuffTargetSlotList;

	/// <summary>
	/// Clear leaves syncHP and syncMP unchanged, so they carry over when an instance is reused.
	/// </summary>
	public float					syncHP;
	public float					syncMP;

	public ActionCommand() {
		attackerSlot		= EUtil.MobSlot.None;
		actionType			= EUtil.PvpActionType.None;
		targetEnemy			= false;
		targetSlotList		= new List<ActionTarget>();
		addBuffApply			= false;
		addBuffTargetEnemy	= false;
		addBuffTargetSlotList	= new List<EUtil.MobSlot>();
	}

	/// <summary>
	/// The existing lists are emptied rather than replaced, so any reference to them held elsewhere
	/// also sees them empty. attackBuffApply is left as it was.
	/// </summary>
	public void Clear() {
		attackerSlot		= EUtil.MobSlot.None;
		actionType			= EUtil.PvpActionType.None;
		targetEnemy			= false;
		targetSlotList.Clear();
		addBuffApply		= false;
		addBuffTargetEnemy	= false;
		addBuffTargetSlotList.Clear();
	}

	
	public override string ToString()
	{
		// Enums are cast to int, so slots and action types go out as numbers rather than names.
		SocketJSONObject jsAction = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		jsAction.AddField("attackerSlot", (int)attackerSlot);
		jsAction.AddField("actionType", (int)actionType);
		jsAction.AddField("targetEnemy", targetEnemy);
		jsAction.AddField("addBuffApply", (bool)addBuffApply);
		jsAction.AddField("addBuffTargetEnemy", (bool)addBuffTargetEnemy);
		
		// Each array is attached to its parent field first and filled afterwards, both for the
		// target list and for the nested Damage, Cri and Miss arrays.
		SocketJSONObject jsArrayTarget = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		jsAction.AddField("targetSlotList", jsArrayTarget);
		for(int i=0; i < targetSlotList.Count; i++) {
			SocketJSONObject jsObj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
			ActionTarget targetInfo = targetSlotList[i];
			jsObj.AddField("targetSlot", (int)targetInfo.targetSlot);
			
			SocketJSONObject jsArrayDam = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
			jsObj.AddField("Damage", jsArrayDam);
			for(int k=0; k < targetInfo.Damage.Count; k++) {
				jsArrayDam.Add(targetInfo.Damage[k]);
			}
			
			SocketJSONObject jsArrayCri = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
			jsObj.AddField("Cri", jsArrayCri);
			for(int k=0; k < targetInfo.Cri.Count; k++) {
				jsArrayCri.Add(targetInfo.Cri[k]);
			}
			
			SocketJSONObject jsArrayMiss = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
			jsObj.AddField("Miss", jsArrayMiss);
			for(int k=0; k < targetInfo.Miss.Count; k++) {
				jsArrayMiss.Add(targetInfo.Miss[k]);
			}
			
			jsArrayTarget.Add(jsObj);
		}
		
		SocketJSONObject jsArrayAddBuff = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		jsAction.AddField("addBuffTargetSlotList", jsArrayAddBuff);
		for(int i=0; i < addBuffTargetSlotList.Count; i++) {
			jsArrayAddBuff.Add((int)addBuffTargetSlotList[i]);
		}
		 
		// attackBuffApply, syncHP and syncMP are not part of this text.
		return jsAction.ToString();
	}
}
