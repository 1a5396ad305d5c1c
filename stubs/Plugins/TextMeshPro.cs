// Stand-in for TextMesh Pro (TMPro): a text component holding its text and colour; nothing is drawn.
using UnityEngine;

namespace TMPro
{
	public class TMP_Text : MonoBehaviour
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class TextMeshPro : TMP_Text { }
}
