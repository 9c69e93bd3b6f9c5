/*
 * Per-text state that ATB_SO_Text moves, scales and counts down each frame.
 */
using UnityEngine;
using TMPro;

public class ATB_Text_Data : MonoBehaviour
{
	[Header("LINKS")]

	public GameObject go;
	public TextMeshPro text;
	public Transform trans;

	public Vector3 velocity;
	public float lifeTime;
	public float sizeMultiplier;
}
