/// <summary>
/// Holds one hero button's index, skill mode and mob state, all set together by the constructor.
/// </summary>
public class ButtonOrderHero  
{
	public int Index;
	public EUtil.EMobState State;
	public EUtil.SkillModeType SkillMode;
	
	public ButtonOrderHero( int nIndex, EUtil.SkillModeType nSkillMode, EUtil.EMobState state)
	{ 
		this.Index = nIndex; 
		this.SkillMode = nSkillMode;
		this.State = state;
	}            
	
};
