using System;

namespace Norvitia
{
	/// <summary>
	/// The score server's records: Up_ are sent, Down_ come back. An id or did of -1 is unknown,
	/// a score of -1 is no score; code 10 is success and 1 asks to retry.
	/// </summary>
	public static class DragonCommon
	{
		public class Up_RegisterNewUser
		{
			public string uid = string.Empty;
		}

		public class Up_UploadScore
		{
			public int did = -1;
			public int did2 = -1;
			public int score = 0;
		}

		public class Up_GetIds
		{
			public int id = -1;
			public string uid = string.Empty;
		}

		public class Down_RegisterNewUser
		{
			public int code = -1;
			public int did = -1;
			public int did2 = -1;
			public int score = -1;
		}

		public class Down_UploadScore
		{
			public int code = -1;
		}

		public class Down_GetIds
		{
			public int id = -1;
			public string uid = string.Empty;
			public int score = -1;
		}
	}
}
