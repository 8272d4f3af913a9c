/*
 * Static store for a shared model tree and AppInfo's documents folder path.
 */
using UnityEngine;

static public class GameInfoDatabase
{
	public static ModelTree modelTree;
	public static string local_dir { get { return AppInfo.Get().GetPath("documents/"); } }
}
