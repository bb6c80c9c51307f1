using UnityEngine;

/// <summary>
/// The black cover in front of each scene. The scene scripts set isFadeIn or isFadeOut; the cover
/// clears to transparent or darkens to black over 32 frames, then clears the flag it served.
/// </summary>
public class FadeChange : MonoBehaviour
{
	public static bool isFadeIn;
	public static bool isFadeOut;

	private float alpha;
	private SpriteRenderer mySR;

	private void Awake()
	{
		// A scene starts behind the black cover, and no fade carries over from the scene before.
		isFadeIn = false;
		isFadeOut = false;
		alpha = 1f;
		mySR = GetComponent<SpriteRenderer>();
		mySR.sortingOrder = 32767;
		mySR.color = new Color(0f, 0f, 0f, alpha);
	}

	private void Update()
	{
		if (isFadeOut)
		{
			// A fade-out ends a fade-in that is still running.
			isFadeIn = false;
			alpha = Mathf.Min(alpha + 1f / 32f, 1f);
			if (alpha >= 1f)
			{
				isFadeOut = false;
			}
		}
		else if (isFadeIn)
		{
			alpha = Mathf.Max(alpha - 1f / 32f, 0f);
			if (alpha <= 0f)
			{
				isFadeIn = false;
			}
		}
		mySR.color = new Color(0f, 0f, 0f, alpha);
	}
}
