/*
 * Marks its object to survive scene loads, then EnemyLoad destroys that same object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using static Enum;

public class ResourcesLoader : MonoBehaviour
{
	void Start() {
		DontDestroyOnLoad(gameObject);
		EnemyLoad();
	}

	async System.Threading.Tasks.Task EnemyLoad() {
		Destroy(gameObject);
	}
}
