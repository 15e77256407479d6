// Stand-in for iTween (Pixelplacement): MoveTo along a path over the frames, Hash and Stop.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MoveTo reads "path" (Transform[]), "time", "orienttopath" and "oncomplete"; the motion eases in and out (the
/// only easetype the game asks for). The path is followed in straight segments from the current position; at
/// the end the object stands on the last point and the oncomplete message is sent to it.
/// </summary>
public class iTween : MonoBehaviour
{
	private Vector3[] points;
	private float length;
	private float duration;
	private float elapsed;
	private bool orientToPath;
	private string onComplete;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		var points = new List<Vector3> { target.transform.position };
		foreach (Transform node in (Transform[])args["path"])
			points.Add(node.position);

		var tween = target.AddComponent<iTween>();
		tween.points = points.ToArray();
		for (int i = 1; i < tween.points.Length; i++)
			tween.length += Vector3.Distance(tween.points[i - 1], tween.points[i]);
		tween.duration = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.orientToPath = true.Equals(args["orienttopath"]);
		tween.onComplete = args["oncomplete"] as string;
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.enabled = false;
			Destroy(tween);
		}
	}

	private void Update()
	{
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		t = 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
		Vector3 previous = transform.position;
		transform.position = elapsed < duration ? PointAt(t * length) : points[points.Length - 1];
		Vector3 step = transform.position - previous;
		if (orientToPath && step.sqrMagnitude > 0f)
			transform.rotation = Quaternion.LookRotation(step);
		if (elapsed < duration)
			return;

		enabled = false;
		Destroy(this);
		if (!string.IsNullOrEmpty(onComplete))
			SendMessage(onComplete);
	}

	private Vector3 PointAt(float distance)
	{
		for (int i = 1; i < points.Length; i++)
		{
			float segment = Vector3.Distance(points[i - 1], points[i]);
			if (distance <= segment && segment > 0f)
				return points[i - 1] + (points[i] - points[i - 1]) * (distance / segment);
			distance -= segment;
		}
		return points[points.Length - 1];
	}
}
