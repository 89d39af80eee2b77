namespace Devices
{
	/// <summary>
	/// Which of a part's function lists a function comes from.
	/// </summary>
	public enum eFunctionType
	{
		ftInput,
		ftOutput,
		ftLocal
	}
}
