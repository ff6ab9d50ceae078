/*
 * Draws a line between two endpoint sprites. Each sprite follows a transform, or a fixed position
 * when no transform is set. endDist is trimmed off both ends, and the line is hidden when the ends
 * are too close.
 */
using UnityEngine;

public class ConnectLine : MonoBehaviour {

	public Transform startTrans;
	public Transform endTrans;
	public Vector3 startPos = Vector3.zero;
	public Vector3 endPos = Vector3.zero;
	public float endDist = 1.3f;
	public LineRenderer lineRenderer;

    public SpriteRenderer beginSprite;
    public SpriteRenderer endSprite;

    public Color defaultColor;

	public void Start(){
        // Draws the line in the same sorting layer and order as the begin sprite.
        lineRenderer.sortingLayerID = beginSprite.sortingLayerID;
        lineRenderer.sortingOrder = beginSprite.sortingOrder;
	}

	public void Update(){
        beginSprite.transform.position = startTrans != null ? startTrans.position : startPos;
        endSprite.transform.position = endTrans != null ? endTrans.position : endPos;

        Vector3 startToEnd = endSprite.transform.position - beginSprite.transform.position;
		// With endDist 1.3, the line hides when the endpoints are 2.6 or less apart, because the
		// trimmed ends would meet or cross.
		lineRenderer.gameObject.SetActive (startToEnd.magnitude > endDist*2f);

		lineRenderer.SetPosition (0, beginSprite.transform.position + startToEnd.normalized*endDist);
		lineRenderer.SetPosition (1, endSprite.transform.position - startToEnd.normalized*endDist);
	}

	public void SetColor(Color32 color){
		lineRenderer.SetColors (color, color);
        beginSprite.color = color;
        endSprite.color = color;
	}
}
