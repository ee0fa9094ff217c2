/*
 * Plain record for one social user: uid, display name, picture URL, list item, stars, and a server
 * id that is -1 until assigned.
 */
using System;

public class FacebookFriend
{
	public FacebookFriend ()
	{
	}
	
	public FacebookFriend (String theName, Int32 theStars)
	{
		this.name = theName;
		this.stars = theStars;
	}
	
	public String uid;
	public String name;
	
	public String pic_square;
	public FriendItem friendItem;
	
	public Int32 stars;
	
	public Int32 did = -1;
}
