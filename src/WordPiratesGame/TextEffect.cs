/*
 * Grows a text in size while fading it out, then destroys the object once alpha drops below zero.
 */
namespace WordPiratesGame
{
	using TMPro;
	using UnityEngine;

	public class TextEffect : MonoBehaviour
	{
		public TMP_Text word;
		public Vector3 scale;
		public float size;
		public float alpha;
		private Color color;

		private void Awake()
		{
			this.scale = this.transform.localScale;
			this.size = 1.0f;
			this.alpha = 1.0f;
			this.color = this.word.color;
		}

		private void Update()
		{
			// The size grows in proportion to itself, which is roughly exponential. Starting from
			// 1, it nears e², about 7.4, when alpha reaches zero after two-thirds of a second.
			this.size += Time.deltaTime * this.size * 3.0f;
			this.alpha -= Time.deltaTime * 1.5f;
			if(alpha < 0.0f)
			{
				Destroy(this.gameObject);
			}
			else
			{
				this.color.a = this.alpha;
				this.word.color = this.color;
				this.transform.localScale = new Vector3(this.size, this.size, 1.0f);
			}
		}
	}
}
