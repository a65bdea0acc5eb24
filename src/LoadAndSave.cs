using MWControlSuite;

namespace Editor
{
	/// <summary>
	/// To be used for opening and saving the project settings
	/// levels and objects.
	/// </summary>

	public class LoadAndSave
	{
		public LoadAndSave()
		{
		}

		/// <summary>
		/// Adds one top-level node with the given text. Duplicate names make separate nodes.
		/// </summary>
		public static void CreateTreeBranches(MWTreeView treeView, string branchName)
		{
			treeView.Nodes.Add(branchName);
		}
	}
}
