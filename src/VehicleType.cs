using UnityEngine;

// Token: 0x02000796 RID: 1942
public class VehicleType : ScriptableObject
{
	// Token: 0x04002A70 RID: 10864
	public string categoryName;

	// Token: 0x04002A71 RID: 10865
	public string iconAtlasName;

	// Token: 0x04002A72 RID: 10866
	public string iconName;
}
