/*
 * Declares WordRow, an empty component with no fields or behaviour of its own.
 */
namespace WordPiratesGame
{
	using UnityEngine;

	public class WordRow : MonoBehaviour
	{

	}
}
