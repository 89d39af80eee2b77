namespace ExConfig
{
	/// <summary>
	/// A form that can show itself as a test dialog.
	/// </summary>
	public interface ITest
	{
		void DisplayDialog();
	}
}
