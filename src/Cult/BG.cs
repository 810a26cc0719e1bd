/*
 * Loads a stage background texture by numeric id from Resources onto this object's mesh material;
 * Awake must run before SetTexture.
 */
using UnityEngine;

namespace Cult
{
	public class BG : MonoBehaviour
	{
		private MeshRenderer meshRenderer;
	
		void Awake()
		{
			meshRenderer = GetComponent<MeshRenderer>();
		}
	
		void Start()
		{
		}
	
		void Update()
		{
		}

		public void SetTexture(int bgId)
		{
			var path = "Sprites/Stage/BG/cult_BG" + bgId;
			var texture = Resources.Load<Texture>(path);
			
			meshRenderer.material.mainTexture = texture;
		}
	}
}
