/// <summary>
/// Holds a player's progress on one story: its id, plus a level and a star count that start at zero
/// unless given and can be updated later.
/// </summary>
public class StoryInfo
{
	public StoryInfo(int id,int star = 0,int level = 0)
	{
		mId = id;
		mStars = star;
		mLevel = level;
	}
	int mLevel;
	int mStars;
	int mId;
	public int Id
	{
		get
		{
			return mId;
		}
	}
	
	public int Level
	{
		get
		{
			return mLevel;
		}
	}

	public int Star
	{
		get
		{
			return mStars;
		}
	}

	public void SetStoryLevel(int level)
	{
		mLevel = level;
	}

	public void SetStoryStar(int star)
	{
		mStars = star;
	}
}
