/*
 * ScriptableObject asset type holding a public list of QuestProject entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestProjectsList : ScriptableObject
{
	public List<QuestProject> list;
}
