// Stand-ins for Edy's Vehicle Physics' TireMarksRenderer and TireParticleEmitter (only field types of TireFxData; they draw nothing).
using UnityEngine;

namespace EVP
{
	public class TireMarksRenderer : MonoBehaviour
	{
	}

	public class TireParticleEmitter : MonoBehaviour
	{
	}
}
