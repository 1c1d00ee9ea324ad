/*
 * Arrow trap driven by a timer and the Animator bool "up". Time accrues only while the game is not
 * paused. After interval seconds the arrow is raised, and 0.85 s later it is lowered. A Player
 * touching the trigger takes damege once per raise, and hitted clears 0.3 s after lowering.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 矢を飛ばすギミックで飛んでく矢につけてあるスクリプト。
/// </summary>
public class arrowShooter : MonoBehaviour
{
	//自分を参照させる用
	private gameController GC;
	//配置座標
	private int xy;
	//当たったらダメージを与える
	private int damege;
	//飛ばす間隔
	private float interval;
	//時間計測用
	private float timer;
	//矢が飛んでるかどうかのフラグ
	private bool nowon;
	//アニメーションを切り替えるよう
	private Animator needle;
	//あたったかどうか
	private bool hitted;
	void start(){
		interval = 100;
	}
	/// <summary>
	/// 初期化
	/// </summary>
	public void initialize(Vector3 param){
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		xy = (int)param.x; 
		// param.y counts tenths of a second, so 25 gives a 2.5 s wait between shots.
		interval = param.y/10.0f;
		damege = (int)param.z;
		timer = 0;
		needle = this.transform.GetComponent<Animator>();
		nowon = false;
		hitted = false;
		
	}
	void Update(){
		//ポーズ中混乱防止
		if(!GC.pause){
			timer += Time.deltaTime;
		}
		//矢を飛ばす
		if (!nowon){
			if(timer > interval){
				needle.SetBool("up", true);
				timer = 0f;
				nowon = true;
			}
		//矢を消す
		}else{
			if(timer > 0.85f){
				needle.SetBool("up", false);
				timer = 0f;
				nowon = false;
				// The reset waits until the arrow is lowered, so one raise can damage the player
				// at most once.
				if(hitted){
					StartCoroutine(timerEvent(0.3f));
				}

			}
		}

	}
	/// <summary>
	/// 当たった時の判定メソッド
	/// </summary>
	void OnTriggerEnter(Collider other){
		//当たった相手がプレイヤーの場合の判定
		if(other.gameObject.CompareTag("Player")){
			//ダメージを与える
			if(!hitted){
			//ダメージ判定用の変数
				hitted = true;
				other.SendMessage ("attackedFromMonster",damege);
			}
		} 
	}
	/// <summary>
	/// ダメージ判定リセット
	/// </summary>
	IEnumerator timerEvent (float time) {
		yield return new WaitForSeconds(time);
		hitted = false;
	}
}
