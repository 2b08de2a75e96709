/*
 * Drives the startup data load one data type at a time and loads text tables into the language
 * stores. Each type's loader reports back through SetLoadedData. When the type currently awaited
 * is marked loaded, the next one is requested, either straight from the web or after a version
 * check against the local copy, and after the last type the asset bundle download begins. Text
 * tables are read from Resources as comma-separated key and value rows, and each sets its own flag
 * when done.
 */
using System.Collections;
using System.IO;
using System.Text;

using UnityEngine;
using System.Collections.Generic;

public class ReadDataManager : MonoBehaviour
{
	protected bool bLoadedStep1 = false;
	protected bool bText_0 = false;
	protected bool bText_1 = false;
	protected bool bText_Error = false;
	protected bool bText_UI = false;
	protected bool bText_Buff = false;
	protected bool bText_Words = false;
	
	/// <summary>
	/// One entry per data type below Max, all false after Initialize; Max itself has no entry, so
	/// loading stops advancing once it is reached.
	/// </summary>
	Dictionary< EUtil.DataType, bool > _loadedDataDic;

	EUtil.DataType currentLoadType;

	int current = 0;

	/// <summary>
	/// Indexed by the data type's integer value, so its order must follow the DataType enum.
	/// </summary>
	string[] filename = new []
	{
		"ManagementServerStatus",
		"fileM",
		"Map_data",
		"Skill_data",
		"MobData",
		"MobPropertyData",
		"EtcData",
		"EffectData",
		"QuestData",
		"NpcImageData",
		"Capture_Data",
		"BuffData1",
		"TournamentData",
		"Training_EvolutionData",
		"Training_EvolutionConfigData",
		"Training_LevelUpConfigData",
		"Training_ProductionData",
		"Training_LevelUpEXPData",
		"Battle_PositionAdvantage",
		"Training_ComposeConfigData",
		"Training_TranscendenceData",
		"User_LevelUpEXPData",
		"Master_MasterData",
		"Equipment_AbilitySet",
		"ChapterData",
		"DungeonData",
		"PartyData",
		"TutorialData",
		"BuffData2",
		"DailyDungeonData",
		"PieceDungeonData",
		"AchievementData",
		"Reward_DataClient",
		"Battle_DungeonHelpItem",
		"Duel_WeeklyRewardData",
		"Product_Data",
		"Product_Price",
		"Dungeon_InstalmentData",
		"Event_Banner",
		"QuestRewardMaster",
		"Event_OrdinaryAttendanceReward",
		"Event_NoticeData",
		"BuffData3",
		"AssetBundle",
		"PatchAB",
		"PatchABIOS"
	};

	public bool LoadedStep1
	{
		get{ return bLoadedStep1; }
		set{ bLoadedStep1 = value; }
	}

	public bool Text_0
	{
		get{ return bText_0; }
		set{ bText_0 = value; }
	}

	public bool Text_1
	{
		get{ return bText_1; }
		set{ bText_1 = value; }
	}

	public bool Text_Error
	{
		get{ return bText_Error; }
		set{ bText_Error = value; }
	}

	public bool Text_UI
	{
		get{ return bText_UI; }
		set{ bText_UI = value; }
	}

	public bool Text_Buff
	{
		get{ return bText_Buff; }
		set{ bText_Buff = value; }
	}

	public bool Text_Words
	{
		get{ return bText_Words; }
		set{ bText_Words = value; }
	}

	public virtual void Initialize ()
	{
		bLoadedStep1 = false;
		bText_0 = false;
		bText_1 = false;

		_loadedDataDic = new Dictionary<EUtil.DataType, bool> ();

		int maxLength = ( int ) EUtil.DataType.Max;

		for ( int i = 0; i < maxLength; i++ )
		{
			_loadedDataDic.Add( ( EUtil.DataType )i, false );
		}
	}

	public virtual void Delete ()
	{
	}

	void LoadedData()
	{
		int maxLength = ( int ) EUtil.DataType.Max;

		// Advances at most one type per call, and only when the type now awaited is marked; a type
		// flagged ahead of time waits until a later call reaches it.
		if ( _loadedDataDic.ContainsKey( currentLoadType ) &&
		    _loadedDataDic[ currentLoadType ] == true )
		{
			currentLoadType++;

			current = (int)currentLoadType;

			// Data loading fills the first half of the progress bar: with 10 of 40 types done it
			// shows 0.125.
			float loadedVal = ( ( float )current / ( float )maxLength );
			UITitleLoading.SetProgressValue( loadedVal / 2f, UITitleLoading.LoadingType.Data );

			if ( currentLoadType == EUtil.DataType.Max )
			{
				bLoadedStep1 = true;
				SingletonMono<Managers>.I.ResLoad.StartDownloadAssetBundle();
			}
			else if( currentLoadType == EUtil.DataType.Patch )
			{
				SingletonMono< Managers >.I.Loader.WebLoad( EUtil.DataType.Patch, filename[current], EUtil.FileData.force, 0 );
			}
			else if( currentLoadType == EUtil.DataType.PatchAB )
			{	// AB dummy
				SingletonMono< Managers >.I.Loader.WebLoad( EUtil.DataType.PatchAB, filename[current], EUtil.FileData.force, 0 );
			}
			else
			{	// 버젼 체크
				VersionCheck( currentLoadType, filename[ current ] );
			}
		}
	}

	public void SetLoadedData( EUtil.DataType type, bool loaded = true )
	{
		// Always tries to advance afterwards, even when the type is not the one awaited.
		if (_loadedDataDic.ContainsKey (type))
		{
			_loadedDataDic[ type ] = loaded;
		}
		
		LoadedData ();
	}

	public void VersionCheck ( EUtil.DataType eType , string sz )
	{
		int patchValue = PatchData.GetPatchInfo( sz );
		
		// This local filename is the resolved local file, not the field array of names.
		string filename = Managers.I.Loader.GetFiles( sz );
		string fullFileName = NetUtil.s_localurl + filename;
		
		string getfilename = string.Empty;

		if ( File.Exists( fullFileName ) )
		{						
			// Local files carry their version after the last hyphen and before the last dot, so
			// for data-12.xml the version is 12. A name without a dot, or with a version that is
			// not a number, throws here.
			int getIndex = fullFileName.LastIndexOf( "." );// c:/Device.unity3d -> 파일 다이렉트.파일 명확한 값 인덱스를 숫자 . (점 앞에)
			
			string fileNameWithOutEx = fullFileName.Substring( 0, getIndex ); // 확장자 removed 파일 경로
			int getIndex2 = fileNameWithOutEx.LastIndexOf( "-" ); //  Device.unity3d -> .3 - (하이픈) .  의 인덱스 Path를 계산
			
			getfilename = fileNameWithOutEx.Substring( getIndex2 + 1 ); // 버전네임 추출
			
			int currentPatchValue = int.Parse( getfilename );
			
			// A newer server version deletes the local copy and downloads again; otherwise the
			// local copy is loaded with its own version. Only PatchAC also records whether a new
			// patch exists.
			if ( patchValue > currentPatchValue )
			{
				File.Delete( fullFileName );

				SingletonMono< Managers >.I.Loader.WebLoad( eType, sz, EUtil.FileData.web, 0 );

				if( eType == EUtil.DataType.PatchAC )
					SingletonMono< Managers >.I.ResLoad.hasNewPatch = true;
			}
			else
			{
				SingletonMono< Managers >.I.Loader.WebLoad( eType, sz, EUtil.FileData.local, currentPatchValue );

				if( eType == EUtil.DataType.PatchAC )
					SingletonMono< Managers >.I.ResLoad.hasNewPatch = false;
			}
		}
		else
		{
			SingletonMono< Managers >.I.Loader.WebLoad( eType, sz, EUtil.FileData.web, 0 );
		}
	}

	public void CSVVersionCheck ( EUtil.CSVType cType, string sz , string patchCheckName )
	{	// 체크 대상 : patchCheckName

		// The version is compared with the patch info for patchCheckName, not for the table's own
		// name.
		int patchValue = PatchData.GetPatchInfo( patchCheckName );
		
		string filename = Managers.I.Loader.GetFiles( sz );
		string fullFileName = NetUtil.s_localurl + filename;
		
		string getfilename = string.Empty;
		
		if ( File.Exists( fullFileName ) )
		{						
			int getIndex = fullFileName.LastIndexOf( "." );
			
			string fileNameWithOutEx = fullFileName.Substring( 0, getIndex );
			int getIndex2 = fileNameWithOutEx.LastIndexOf( "-" );
			
			getfilename = fileNameWithOutEx.Substring( getIndex2 + 1 );
			
			int currentPatchValue = int.Parse( getfilename );
			
			// A stale file is deleted and falls through to the web load below; a current one loads
			// locally and returns.
			if ( patchValue > currentPatchValue )
			{
				File.Delete( fullFileName );
			}
			else
			{
				SingletonMono< Managers >.I.Loader.WebCsvLoad( cType, sz, EUtil.FileData.local, patchCheckName, currentPatchValue );
				return;
			}
		}
		SingletonMono< Managers >.I.Loader.WebCsvLoad( cType, sz, EUtil.FileData.web, patchCheckName, 0 );
	}

	IEnumerator LoadFile( EUtil.CSVType cType, string sz )
	{
		yield return new WaitForFixedUpdate ();

		// The text asset must exist under Resources/Data, since its bytes are read without a
		// check.
		TextAsset ta = Resources.Load ( string.Format( "Data/{0}", sz) ) as TextAsset;

		MemoryStream memoryStream = new MemoryStream ( ta.bytes );
		// The reader detects the encoding from a byte order mark when one is present.
		StreamReader sr = new StreamReader( memoryStream, true );

		int lineCount = 0;

		string inputData = sr.ReadLine();

		while ( inputData != null )
		{
			// Only the first two fields are used; anything after a second comma is dropped.
			string[] arrData = inputData.Split ( "," [0] );

			if ( arrData.Length == 0 )
				continue;

			if ( arrData.Length < 2 ) 
			{	// 로그 출력
				if ( CFunc.isWebLog )
				{
					Debug.Log( "LoadFile : " + cType.ToString() );
					Debug.Log( "line : " + lineCount.ToString() + " inputData : " + inputData );
				}
				inputData = sr.ReadLine();
				lineCount++;
				continue;
			}

			string szkey = arrData[0];
			// A row without a comma is skipped above, since arrData[1] is read; @@ in the text
			// stands for a comma.
			arrData[1] = arrData[1].Replace("@@", ",");

			// Error and buff texts and the word list go to their own stores; every other table
			// type goes to the general language table.
			switch ( cType )
			{
				case EUtil.CSVType.Text_Error:
					LangData.SetError( arrData[ 0 ], arrData[ 1 ] );
					break;
				case EUtil.CSVType.Text_Buff:
					LangData.SetBuff( arrData[ 0 ], arrData[ 1 ] );
					break;
				case EUtil.CSVType.Text_Words:
					DData.Set( arrData[ 0 ], arrData[ 1 ] );
					break;
				default:
					LangData.Set( arrData[ 0 ], arrData[ 1 ] );
					break;
			}
			
			inputData = sr.ReadLine();

			lineCount++;
		}			
	
		sr.Dispose ();
		sr = null;

		memoryStream.Dispose ();
		memoryStream = null;

		// The completion flag is set on the ReadData of Managers, where callers poll the Text
		// properties.
		switch ( cType )
		{
			case EUtil.CSVType.Text_0:
				SingletonMono< Managers >.I.ReadData.Text_0 = true;
				break;
			case EUtil.CSVType.Text_1:
				SingletonMono< Managers >.I.ReadData.Text_1 = true;
				break;
			case EUtil.CSVType.Text_Error:
				SingletonMono< Managers >.I.ReadData.Text_Error = true;
				break;
			case EUtil.CSVType.Text_UI:
				SingletonMono< Managers >.I.ReadData.Text_UI = true;
				break;
			case EUtil.CSVType.Text_Buff:
				SingletonMono< Managers >.I.ReadData.Text_Buff = true;
				break;
			case EUtil.CSVType.Text_Words:
				SingletonMono< Managers >.I.ReadData.Text_Words = true;
				break;
		}
	}

	public void RoadCSVFile( EUtil.CSVType cType, string sz )
	{
		StartCoroutine( LoadFile( cType, sz ) );
	}
	
	public void LoadXMLData( EUtil.DataType eType, string sz )
	{
		StartCoroutine( RoadResource( eType, sz ) );
	}
	
	IEnumerator RoadResource( EUtil.DataType eType, string sz)
	{	// EUtil.DataType.Patch -> EUtil.DataType.PatchAC 순으로 순차적으로 다운로드 하기 위함
		// Waits until loading has reached this type, except Patch, which starts at once so patches
		// download in order.
		while( currentLoadType != eType && eType != EUtil.DataType.Patch )
		{			
			yield return null;
		}

		TextAsset ta = Resources.Load( string.Format( "Data/{0}", sz ) ) as TextAsset;

		// The bytes are read as UTF-8 and passed through DataEncryptor.dData before the loader
		// parses them by type.
		string text = Encoding.UTF8.GetString( ta.bytes );

		text = DataEncryptor.dData( text );

		SingletonMono< Managers >.I.Loader.ArraySet( eType, text );
	}
}
