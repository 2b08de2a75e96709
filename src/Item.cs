/*
 * Plain item record: the constructor sets defaults and two empty ability lists, and Delete later
 * empties those lists and sets them to null.
 */
using UnityEngine;
using System.Collections.Generic;
using EUtil;

public class Item
{
	public int ItemAccountID;
	public int Index;
	public string Name;
    public ItemRating Rating;
	public ItemCategory Category;
	public int IsEquip;

    public List<ItemAbilityData.AbilityInfo> AbilitySets;
    public List<ItemAbilityData.AbilityInfo> PassiveAbilitySets;    

    public Item()
	{
        ItemAccountID = 0;
		Index = 0;
		Name = string.Empty;
		Rating = ItemRating.Normal;
		Category = ItemCategory.AttackRune;
		IsEquip = 0;

		AbilitySets = new List<ItemAbilityData.AbilityInfo>();
		PassiveAbilitySets = new List<ItemAbilityData.AbilityInfo>();
    }

    /// <summary>
    /// Call at most once: a second call, or any list access afterwards, meets null lists.
    /// </summary>
    public void Delete()
    {
        AbilitySets.Clear();
        AbilitySets = null;
        PassiveAbilitySets.Clear();
        PassiveAbilitySets = null;
    }
}
