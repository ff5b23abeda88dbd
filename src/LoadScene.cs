/*
 * Loads sceneName in one of four modes, chosen by the additive and async flags. When validate is
 * set, it first asks newProfile to approve the input.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour
{
	public string sceneName = string.Empty;
	public bool loadAdditive;
	public bool loadAsync;
	public bool validate;
	public UINewProfile newProfile;

	public void Load()
	{
		// newProfile is only touched when validate is true.
		if (!validate || newProfile.Validate())
		{
			if (loadAdditive)
			{
				if (loadAsync)
				{
					Application.LoadLevelAdditiveAsync(sceneName);
				}
				else
				{
					Application.LoadLevelAdditive(sceneName);
				}
			}
			else
			{
				if (loadAsync)
				{
					Application.LoadLevelAsync(sceneName);
				}
				else
				{
					Application.LoadLevel(sceneName);
				}
			}
		}
	}
}
