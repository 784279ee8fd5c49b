/// <summary>
/// Places marker circles over a UILineRenderer's points. SetCircles moves circle i to point i for
/// every point except the last and activates it. ClearPoints hides all circles and the separate
/// touch circle, which SetTouchCircle positions and shows.
/// </summary>
public class CircleList : UnityEngine.MonoBehaviour {
	public UnityEngine.GameObject[] circles;
	public UnityEngine.GameObject touchCircle;

	public void ClearPoints() {
		this.touchCircle.SetActive(false);
		for (int i = 0; i < this.circles.Length; ++i) {
			this.circles[i].SetActive(false);
		}
	}

	public void SetCircles(UnityEngine.UI.Extensions.UILineRenderer line) {
		for (int i = 0; i < line.Points.Length - 1; ++i) {
			this.circles[i].SetActive(false);
			this.circles[i].transform.localPosition = line.Points[i];
			this.circles[i].SetActive(true);
		}
	}

	public void SetTouchCircle(UnityEngine.Vector2 p) {
		this.touchCircle.transform.localPosition = p;
		this.touchCircle.SetActive(true);
	}
}
