/*
 * Holds the party bonus table and answers which parties a mob, or a team of up to four mobs, fits.
 * The table is built once, on first access to I, by parsing the static szData text and reading
 * each row into a PartyInfo; the raw text is then cleared. Each party lists four member values,
 * with -1 for an empty slot. Its PartyType decides whether a value is compared with the mob's
 * index, rating, property, main type or sub type. The team lookups turn a deck into four mob
 * indexes, keep the parties whose every filled slot is met, and can collect their passive indexes.
 */
using System.Collections.Generic;
using System.Collections;
using System;


public class PartyData
{
	public static string szData = string.Empty;

	private static PartyData i;

	public enum PartyType : int
	{
		Index,
		Rating,
		Property,
		MainType,
		SubType,
	} ;

	public struct PartyInfo
	{
		public int memberCount;
		public int index;
		public string name;
		public PartyType type;
		public int[] partyMember;
		public int[] passiveIndex;
	};

	public List< PartyInfo > partyInfos = new List< PartyInfo >();

	public static PartyData I
	{
		get
		{
			if ( i == null )
			{
				i = new PartyData();

				ArrayList aData = XMLMiniParser.ParseString( szData, EUtil.DataType.PartyData );
				i.PartyDataTable ( aData );

				szData = string.Empty;
			}

			return i;
		}
	}

	public void Delete ()
	{
		partyInfos.Clear();
		partyInfos = null;

		System.GC.Collect();
	}

	public List< PartyInfo > GetCanUserPartyInfo ( int mobIndex )
	{
		List< PartyInfo > partys = new List< PartyInfo >();
		for( int i = 0; i < partyInfos.Count; i++ )
		{
			PartyInfo partyInfo = partyInfos[ i ];

			MobData.MobInfo? mInfo = MobData.I.GetMobInfo( mobIndex );
			// Returns the parties with at least one slot matching this mob; a mob without info
			// matches none.
			if ( mInfo.HasValue )
			{
				for ( int j = 0; j < 4; j++ )
				{
					bool check = false;
				
					switch ( partyInfo.type )
					{
					case PartyType.Rating:
						check = partyInfo.partyMember[ j ] == mInfo.Value.Rating;
						break;
					case PartyType.Index:
						check = partyInfo.partyMember[ j ] == mobIndex;
						break;
					case PartyType.MainType:
						check = partyInfo.partyMember[ j ] == ( int )mInfo.Value.eMainType;
						break;
					case PartyType.Property:
						check = partyInfo.partyMember[ j ] == ( int )mInfo.Value.eProperty;
						break;
					case PartyType.SubType:
						check = partyInfo.partyMember[ j ] == ( int )mInfo.Value.eSubType;
						break;
					}
				
					if( check == true )
					{
						partys.Add( partyInfo );
						break;
					}
				}
			}		
		}

		return partys;
	}

	public List< PartyInfo > GetPartyInfoByTeam ( params int[] mobIndexs )
	{
		List< PartyInfo > returnInfos = new List< PartyInfo >();

		for ( int i = 0; i < partyInfos.Count; i++ )
		{
			PartyInfo partyInfo = partyInfos[ i ];

			// checkCount starts at the number of filled slots and drops once per matched slot, so
			// the party is kept only when it reaches zero.
			int checkCount = 0;
			for ( int j = 0; j < 4; j++ )
				if ( partyInfo.partyMember[ j ] != -1 )
					checkCount++;

			List< int > targets = new List< int >();
			targets.AddRange( mobIndexs );

			for ( int j = 0; j < 4; j++ )
			{
				int partMember = partyInfo.partyMember[ j ];

				if ( partMember == -1 )
					continue;

				// Each filled slot takes the first matching target, searching from the end of the
				// list, and removes it, so one mob cannot fill two slots. For a Rating party
				// [3,3,-1,-1], a team with ratings 3,5,3 matches both slots and the party is kept;
				// with only one rating-3 mob one slot stays open and the party is dropped. Every
				// target other than -1 needs mob info, as Value is read without a check.
				for ( int k = targets.Count - 1; k >= 0; k-- )
				{
					int target = targets[ k ];
					
					if ( target == -1 )
						continue;

					MobData.MobInfo? mInfo = MobData.I.GetMobInfo( target );

					bool check = false;

					switch ( partyInfo.type )
					{
					case PartyType.Rating:
						check = partMember == mInfo.Value.Rating;
						break;
					case PartyType.Index:
						check = partMember == target;
						break;
					case PartyType.MainType:
						check = partMember == ( int )mInfo.Value.eMainType;
						break;
					case PartyType.Property:
						check = partMember == ( int )mInfo.Value.eProperty;
						break;
					case PartyType.SubType:
						check = partMember == ( int )mInfo.Value.eSubType;
						break;
					}

					if ( check == true )
					{
						targets.RemoveAt( k );
						checkCount--;
						break;
					}
				}
			}
			
			targets.Clear();
			targets = null;

			if ( checkCount == 0 )
				returnInfos.Add( partyInfo );
		}

		return returnInfos;
	}

	public List< PartyInfo > GetPartyInfoByTeam ( int deck, int team, bool isHero )
	{
		int[] mobTemp = new int[ 4 ]; //4 = Max PartyMember Count

		if ( isHero )
		{
			for ( int i = 0; i < 4; i++ )
			{
				UserManager.HeroInfo hInfo = Managers.I.UserInfo.GetHero( deck, team, i );

				if ( hInfo != null )
					mobTemp[ i ] = hInfo.MobIndex;
				else
					mobTemp[ i ] = -1;
			}
		}
		else
		{
			// For another user's team the deck argument is not used; team indexes that user's deck
			// list.
			UserManager.OtherTeamInfo otherInfo = Managers.I.UserInfo.OtherUserInfoData.deckInfos[ team ];

			for ( int i = 0; i < 4; i++ )
			{
				UserManager.HeroInfo hInfo = otherInfo.heros[ i ];

				if ( hInfo != null )
					mobTemp[ i ] = hInfo.MobIndex;
				else
					mobTemp[ i ] = -1;
			}
		}

		return GetPartyInfoByTeam( mobTemp );
	}

	public List< int > GetPassiveListInParty( int deck, int team, bool isHero )
	{
		List< PartyInfo > checkedParty = GetPartyInfoByTeam( deck, team, isHero );
		List< int > ret = new List<int>();
		for(int i=0;i<checkedParty.Count;++i)
		{
			for(int j=0;j<checkedParty[i].passiveIndex.Length;++j)
			{
				int temp = checkedParty[i].passiveIndex[j];
				// Passives from all matching parties are gathered, with -1 skipped and duplicates
				// kept.
				if(temp!=-1)
					ret.Add(temp);
			}
		}
		return ret;
	}

	public void PartyDataTable ( ArrayList pData )
	{
		for ( int i = 0; i < pData.Count; i++ )
		{
			// The first parsed row is skipped.
			if ( i == 0 )
				continue;

			PartyInfo partyInfo = new PartyInfo();
			partyInfo.partyMember = new int[ 4 ];
			partyInfo.passiveIndex = new int[ 4 ];

			Hashtable aData = ( Hashtable )pData[ i ];

			partyInfo.index = int.Parse( aData[ "Index" ].ToString() );

			partyInfo.name = aData[ "PartyName" ].ToString();

			partyInfo.type = ( PartyType )int.Parse( aData[ "Type" ].ToString() );

			partyInfo.memberCount = 0;

			for ( int j = 0; j < 4; j++ )
			{
				string szPartyMember = string.Format( "PartyMember{0}", j + 1 );

				// Each cell goes through int.Parse, so a missing or non-numeric value throws;
				// memberCount counts the slots not set to -1.
				partyInfo.partyMember[ j ] = int.Parse( aData[ szPartyMember ].ToString() );

				if( partyInfo.partyMember[ j ] != -1 )
					partyInfo.memberCount++;

				string szPassiveIndex = string.Format( "PassiveIndex{0}", j + 1 );

				partyInfo.passiveIndex[ j ] = int.Parse( aData[ szPassiveIndex ].ToString() );
			}

			partyInfos.Add( partyInfo );
		}

		// Marking PartyData loaded lets the data loader move on to the next type.
		SingletonMono< Managers >.I.ReadData.SetLoadedData( EUtil.DataType.PartyData, true );
	}
}
