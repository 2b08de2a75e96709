/*
 * Keeps the mailbox in memory as four lists, one per kind of post, each looked up, removed or
 * emptied by its server index. Initialize must run before any other member, since the lists are
 * null until it creates them. DeleteTypeMail and DeleteAllTypePost route a post type to its list.
 * IsHaveGiftPost reads all four lists to decide whether the mailbox still holds unclaimed rewards.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailManager : MonoBehaviour
{
	public class MailGift
	{
		public EUtil.RewardType rewardType;
		public int RewardSubIndex;
		public int RewardValue;
	}

	public class FriendShipPost
	{
		public int Index;
		public EUtil.MailPostType PostType;
		public EUtil.MailTitleType TitleType;
		public string Title = string.Empty;
		public int RemainTime;
		public int SelectMasterIndex;
		public int Nation;
		public int IsGuild;
		public string Name = string.Empty;
		public int MarkA;
		public int MarkB;
		public int League;
		public MailGift Gift = new MailGift();
		public int IsUnLimitPost;
	}

	public class RandomBoxPost
	{
		public int Index;
		public EUtil.MailPostType PostType;
		public EUtil.MailTitleType TitleType;
		public string Title = string.Empty;
		public int RemainTime;
		public MailGift Gift = new MailGift();
		public int IsUnLimitPost;
	}

	public class GiftPost
	{
		public int Index;
		public EUtil.MailPostType PostType;
		public EUtil.MailTitleType TitleType;
		public string Title = string.Empty;
		public int RemainTime;
		public MailGift Gift = new MailGift();
		public int IsUnLimitPost;
	}

	/// <summary>
	/// The only kind that carries several gifts and a flag telling whether they were taken;
	/// IsHaveGiftPost reads that flag.
	/// </summary>
	public class NoticePost
	{
		public int Index;
		public EUtil.MailPostType PostType;
		public EUtil.MailTitleType TitleType;
		public string Title = string.Empty;
		public string Note = string.Empty;
		public int RemainTime;
		public int IsUnLimitPost;
		public bool IsGetGift;
		public List<MailGift> Gifts = new List<MailGift>();
	}

	public List<FriendShipPost> friendShipPost;
	public List<RandomBoxPost> randomBoxPost;
	public List<GiftPost> giftPost;
	public List<NoticePost> noticePost;

	// The post list request sends these, so the server only returns mail after them.
	public int FriendShipMailLastIndex;
	public int RandomMailLastIndex;
	public int GiftMailLastIndex;
	public int NoticeMailLastIndex;

	/// <summary>
	/// All four last indices start at 0, so the first list request asks from the beginning.
	/// </summary>
	public virtual void Initialize()
	{
		friendShipPost = new List<FriendShipPost>();
		randomBoxPost = new List<RandomBoxPost>();
		giftPost = new List<GiftPost>();
		noticePost = new List<NoticePost>();

		FriendShipMailLastIndex = 0;
		RandomMailLastIndex = 0;
		GiftMailLastIndex = 0;
		NoticeMailLastIndex = 0;
	}

	/// <summary>
	/// Empties the lists but keeps the list objects and the last indices as they were.
	/// </summary>
	public virtual void Delete()
	{
		friendShipPost.Clear();
		randomBoxPost.Clear();
		giftPost.Clear();
		noticePost.Clear();
	}

	public FriendShipPost GetFriendShipPost(int index)
	{
		// Find returns the first post with this Index, or null when none matches.
		return friendShipPost.Find(p => p.Index == index);
	}

	public RandomBoxPost GetRandomBoxPost(int index)
	{
		return randomBoxPost.Find(p => p.Index == index);
	}

	public GiftPost GetGiftPost(int index)
	{
		return giftPost.Find(p => p.Index == index);
	}

	public NoticePost GetNoticePost(int index)
	{
		return noticePost.Find(p => p.Index == index);
	}

	/// <summary>
	/// These three post types all live in friendShipPost.
	/// </summary>
	static bool IsFriendShipType(EUtil.MailPostType type)
	{
		return type == EUtil.MailPostType.FriendShip || type == EUtil.MailPostType.FriendShipPoint || type == EUtil.MailPostType.FreindShipPointPost;
	}

	/// <summary>
	/// RemoveAll drops every entry with the index, duplicates included; a type matching none of the
	/// four kinds changes nothing.
	/// </summary>
	public void DeleteTypeMail(EUtil.MailPostType type, int index)
	{
		if (IsFriendShipType(type))
			friendShipPost.RemoveAll(p => p.Index == index);
		else if (type == EUtil.MailPostType.Random)
			randomBoxPost.RemoveAll(p => p.Index == index);
		else if (type == EUtil.MailPostType.Gift)
			giftPost.RemoveAll(p => p.Index == index);
		else if (type == EUtil.MailPostType.Notice)
			noticePost.RemoveAll(p => p.Index == index);
	}

	public void DeleteAllTypePost(EUtil.MailPostType type)
	{
		if (IsFriendShipType(type))
			friendShipPost.Clear();
		else if (type == EUtil.MailPostType.Random)
			randomBoxPost.Clear();
		else if (type == EUtil.MailPostType.Gift)
			giftPost.Clear();
		else if (type == EUtil.MailPostType.Notice)
			noticePost.Clear();
	}

	// The "new" mark: any mail still holding a gift, as the mailbox tabs show it.
	public bool IsHaveGiftPost()
	{
		// Any friendship, random box or gift post counts, since those lists hold only posts still
		// waiting.
		if (friendShipPost.Count > 0 || randomBoxPost.Count > 0 || giftPost.Count > 0)
			return true;

		// A notice counts only until its gifts are taken: two notices with IsGetGift true and
		// empty other lists give false.
		for (int i = 0; i < noticePost.Count; i++)
		{
			if (!noticePost[i].IsGetGift)
				return true;
		}
		return false;
	}
}
