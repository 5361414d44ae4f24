using System;

namespace DownloadEvents
{
/// <summary>
/// State codes are read by MainForm's switch: 1 is progress, 2 is complete and 3 is error. Keep the
/// factory methods and that switch using the same numbers.
/// </summary>
class DownloadProgressArgs : EventArgs
{
#region Members

	int state;
	int percent;
	string message;
	public int State
	{
		get
		{
			return state;
		}
		set
		{
			state = value;
		}
	}

	public int Percent
	{
		get
		{
			return percent;
		}
		set
		{
			percent = value;
		}
	}

	public string Message
	{
		get
		{
			return message;
		}
		set
		{
			message = value;
		}
	}

	public static DownloadProgressArgs CreateProgress(int percent)
	{
		DownloadProgressArgs args = new DownloadProgressArgs();
		args.State = 1;
		args.Percent = percent;
		return args;
	}

	public static DownloadProgressArgs CreateComplete()
	{
		DownloadProgressArgs args = new DownloadProgressArgs();
		args.State = 2;
		args.Percent = 100;
		return args;
	}

	public static DownloadProgressArgs CreateError(string message)
	{
		DownloadProgressArgs args = new DownloadProgressArgs();
		args.State = 3;
		args.Percent = 0;
		args.Message = message;
		return args;
	}
#endregion
}
}
