/*
 * A single board tile that fades and flips in or fades out through iTween value tweens. iTween
 * calls the private GridAnime_ methods by name as update callbacks.
 */
using UnityEngine;

public class GridTurnUnit : MonoBehaviour
{
	public SpriteRenderer SR;
	private float s_Alpha = 0.7f;
	public void Open()
	{
		var cc = SR.color;
		cc.a = 0;
		SR.color = cc;
		// Over 0.1 s the tile turns from 0 to 90 degrees on x while its alpha rises from 0 to 0.7.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 90, "easeType", iTween.EaseType.easeOutCirc, "time", .1f, "onupdate", "GridAnime_Rot"));
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", s_Alpha, "easeType", iTween.EaseType.easeOutCirc, "time", .1f, "onupdate", "GridAnime_Alpha"));
	}

	public void Close()
	{
		var cc = SR.color;
		cc.a = s_Alpha;
		SR.color = cc;
		// Close starts the tile flat at -90 degrees and fully shown, then only fades alpha to 0
		// over 2 s.
		transform.localEulerAngles = new Vector3(-90, 0, 0);
		iTween.ValueTo(gameObject, iTween.Hash("from", s_Alpha, "to", 0, "easeType", iTween.EaseType.easeInCubic, "time", 2f, "onupdate", "GridAnime_Alpha"));
	}

	private void GridAnime_Rot(float value)
	{
		transform.localEulerAngles = new Vector3(value, 0, 0);
	}

	private void GridAnime_Alpha(float value)
	{
		// Color is a struct, so it is copied, changed and assigned back.
		Color c = SR.color;
		c.a = value;
		SR.color = c;
	}

	private void GridAnime_Pos(float value)
	{
		transform.localPosition = new Vector3(transform.localPosition.x, value, transform.localPosition.z);
	}

	private void GridAnime_Scale(float value)
	{
		transform.localScale = new Vector3(value, value, 1);
	}
}
