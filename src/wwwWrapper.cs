/*
 * Performs HTTP requests through HttpWebRequest, wrapping each in a Unity coroutine so callers
 * take the response bytes from the enumerator's last Current value. The public GET and POST
 * variants build a WWWSetting. preAction repeats Action until it gets a non-null result, or runs
 * it once when retry is off. Action sends the request, AES-encrypting MsgPack bodies and
 * decrypting replies as flagged. After repeated failures preAction shows errDialog and waits on
 * suspendFlg, and other methods drive the loading panel and fetch data or textures through a
 * download cache in GM.MyData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using Crypt;
using MsgPack;
using System;
using System.Text;

public class wwwWrapper:MonoBehaviour{

	// timeout値
	public int timeoutSec = 3000;
	// リトライ回数
	private int retryCount = 0;
	// リトライ上限値
	private readonly int retryMaxCount = 2;
	// リトライ上限用エラー表示ダイアログ
	public GameObject errDialog;
	// ロード中表示プログレスバー
	public GameObject maploadingPanel;
	public GameObject bar;
	public GameObject barback;
	public GameObject per;

	
	// 中断用フラグ
	private bool suspendFlg = false;
	
	/// <summary>
	/// Holds the last exception caught in Action, which then returns null.
	/// </summary>
	private System.Exception responceException;

	// ロード中アイコン切り替えカウンタ
	private int loadIcon = 0;

	// ロード中アイコン切り替えフラグ
	private bool nowBlink = true;

	/// <summary>
	/// A single plain attempt: with retry off, preAction runs Action once, so the final value is
	/// the raw bytes, or null on any caught failure.
	/// </summary>
	public IEnumerator GET_MSG(string url) {

		WWWSetting requestSetting = new WWWSetting(url);

		// 復号化無効にする
		requestSetting.setNoDecrypt();
		// retry禁止
		requestSetting.setNoRetry();
		
		IEnumerator actionMethod = preAction(requestSetting);
		yield return StartCoroutine(actionMethod);
		
		// The coroutine has ended, and Current still holds preAction's last yielded value, the
		// byte array.
		byte[] responceByteData = (byte[])actionMethod.Current;
		
		yield return responceByteData;
	}

	/// <summary>
	/// Same single plain attempt as GET_MSG, so a failure yields null instead of opening the error
	/// dialog.
	/// </summary>
	public IEnumerator GET_RANKING_LIST(string url) {

		WWWSetting requestSetting = new WWWSetting(url);

		// 復号化無効にする
		requestSetting.setNoDecrypt();
		// retry禁止
		requestSetting.setNoRetry();
		
		IEnumerator actionMethod = preAction(requestSetting);
		yield return StartCoroutine(actionMethod);
		
		byte[] responceByteData = (byte[])actionMethod.Current;
		
		yield return responceByteData;
	}
	
	
	/// <summary>
	/// Decrypted and retried, so this only finishes with non-null bytes, showing errDialog and
	/// waiting whenever attempts run out.
	/// </summary>
	public IEnumerator GET(string url){
		IEnumerator actionMethod = preAction(new WWWSetting(url));
		yield return StartCoroutine(actionMethod);

		byte[] responceByteData = (byte[])actionMethod.Current;
		yield return responceByteData;
	}

	/// <summary>
	/// Returns plain bytes but keeps retrying, so errors loop through the dialog until a read
	/// succeeds.
	/// </summary>
	public IEnumerator GETPlainNoConnecting(string url) {

		WWWSetting requestSetting = new WWWSetting(url);
		// 復号化無効にする
		requestSetting.setNoDecrypt();
		
		IEnumerator actionMethod = preAction(requestSetting);
		yield return StartCoroutine(actionMethod);
		
		byte[] responceByteData = (byte[])actionMethod.Current;
		yield return responceByteData;
	}

	public void connectingSetActive(bool activeFlg) {
	}

	// ロード中アイコン切り替え時に呼び出される処理
	public void connectingBlink() {
		this.nowBlink = !this.nowBlink;
	}

	/// <summary>
	/// For n=3, max=4 the text reads 75% and the bar's x scale is 0.75. max must be non-zero.
	/// </summary>
	public void connectingProgressText(int n, int max) {
		this.per.GetComponent<Text>().text = ((int)((float)n/max*100)).ToString() + "%"; 
		bar.transform.localScale = new Vector2((float)n/max,1f);
		
	}

	// ロード中アイコンを表示非表示する
	public void connectingSetLoadingActive(bool activeFlg) {
		// ロード中アイコンを表示する
		if (activeFlg){
			// Showing the panel hides the bar, its background and the percent text, and
			// showLoadingProgress turns them back on.
			this.barback.SetActive(false);
			this.bar.SetActive(false);
			this.per.SetActive(false);
		}
		this.maploadingPanel.SetActive(activeFlg);
	}
	public void showLoadingProgress(){
		// Resets the bar to zero width and clears the text before making the progress parts
		// visible.
		this.bar.transform.localScale = new Vector2(0f,1f);
		this.per.GetComponent<Text>().text = string.Empty; 
		this.barback.SetActive(true);
		this.bar.SetActive(true);
		this.per.SetActive(true);
	}
	
	// リトライを行わないGET
	public byte[] GETnoRetry(string url){
		// Calls Action directly, so this is one synchronous attempt with decryption on, and
		// retryFlg is not consulted.
		return Action(new WWWSetting(url));
	}

	// WWWによるPOSTメソッド
	public IEnumerator POST(string url,object post){
		// Encrypted POST with retrying, so it only completes with a non-null, decrypted reply.
		IEnumerator actionMethod = preAction(new WWWSetting(url,post));
		yield return StartCoroutine(actionMethod);

		byte[] responceByteData = (byte[])actionMethod.Current;
		yield return responceByteData;
	}
	// WWWによるPOSTメソッド(リトライなし)
	public byte[] POSTnoRetry(string url,object post){
		// One synchronous POST through Action. It returns the decrypted reply or null.
		return Action(new WWWSetting(url,post));
	}
	// WWWによるPOSTメソッド(リトライなし、レスポンスあり)
	public IEnumerator POSTnoRetryAndResponce(string url,object post){

		// Retry is off but the call still goes through preAction, so a failed POST yields null
		// instead of opening the dialog.
		WWWSetting requestSetting = new WWWSetting(url,post);

		// retry禁止
		requestSetting.setNoRetry();
		
		IEnumerator actionMethod = preAction(requestSetting);
		yield return StartCoroutine(actionMethod);
		
		byte[] responceByteData = (byte[])actionMethod.Current;
		yield return responceByteData;
	}

	// アクションを起こす前の処理
	// リトライ上限を超えた場合エラーを頭して処理を中断する
	private IEnumerator preAction (WWWSetting settingData) {
		retryCount = 0;
		byte[] responceByteData = null;
		
		// With retryMaxCount 2, passes 1 and 2 call Action, the second after a 0.2 s wait. Pass 3
		// opens errDialog, waits for release, resets to 0 and calls Action. From then on each
		// dialog follows three attempts.
		do{
			retryCount++;
			
			// 通信リトライ時は、リトライ時間　0.2秒を設ける
			if (retryCount > 1){
				// Each pass after the first in a cycle waits 0.2 s before trying again.
				yield return new WaitForSeconds(0.2f);
			}
			
			// リトライ上限を超えたらエラーダイアログを上げて中断させる
			if (retryCount > retryMaxCount){
				suspendFlg = true;
				showErrDialog();
				
				// Polls every 0.2 s until releaseSuspend clears the flag, for example through
				// clickConnectionErrRetry.
				while(suspendFlg){
					yield return new WaitForSeconds(0.2f);
				}
				retryCount = 0;
			}

			// アクション実行
			responceByteData = Action(settingData);

			// retry禁止で１回アクセスを行った場合、リトライを抜ける
			if (!settingData.retryFlg){
				// With retry off, the first result is returned as it is, even null. Otherwise the
				// loop runs until Action returns bytes.
				break;
			}

			
			
		}while(responceByteData == null);
		
		// This is the last yielded value, which callers read from Current after the coroutine
		// ends.
		yield return responceByteData;
	}

	// 渡されたWWWSettingのアクションを起こすメソッド
	private byte[] Action(WWWSetting settingData){
		// Runs one blocking request on the calling thread, since GetRequestStream and GetResponse
		// wait up to the timeout. Caught failures log, store responceException and return null.
		byte[] responceByteData = null;

		// URLフィールドに受け取ったURLを代入してURLを設定
		HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(settingData.requestUrl);
		// UserAgent にバージョンと言語を付加 SERVER SIDEで判別している
		webRequest.UserAgent = "BLOCK-QUEST/" + GM.VERSION + "/" + Application.platform.ToString() + "/" + Application.systemLanguage.ToString();
		// メソッドをGET、POSTから選択。今回はGETを指定
		webRequest.Method = "GET";

		// HttpWebRequest.Timeout is in milliseconds, so the default 3000 gives three seconds.
		webRequest.Timeout = timeoutSec;

		// POSTだった場合はデータを送信する
		if (settingData.isPost){
			// The body is multipart/form-data with one binary part named data: the boundary
			// header, then the MsgPack-packed, AES-encrypted object, then the closing boundary.
			webRequest.Method = "POST";
			MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
			AES aes = new AES();

			// The boundary is the tick count as text, so 123456 gives an opening line of --123456
			// and a closing line of --123456--.
			var boundary = System.Environment.TickCount.ToString();
			var boundaryHeader = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"data\"; filename=\"data\"\r\nContent-Type: application/octet-stream\r\nContent-Transfer-Encoding: binary\r\n\r\n";

			byte[] boundaryHeaderByte = Encoding.UTF8.GetBytes(boundaryHeader);

			boundaryHeader = "\r\n--" + boundary + "--\r\n";
			byte[] boundaryFooterByte = Encoding.UTF8.GetBytes(boundaryHeader);

			byte[] objByte = aes.EncryptAES(packer.Pack(settingData.requestObj));


			try{
				webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
				// This must equal the three writes below exactly: header bytes plus encrypted
				// bytes plus footer bytes.
				webRequest.ContentLength = boundaryHeaderByte.Length + boundaryFooterByte.Length + objByte.Length;

				using (Stream requestStream = webRequest.GetRequestStream()) {
					requestStream.Write(boundaryHeaderByte, 0, boundaryHeaderByte.Length);
					requestStream.Write(objByte, 0, objByte.Length);
					requestStream.Write(boundaryFooterByte, 0, boundaryFooterByte.Length);

					requestStream.Close();
				}

			}catch(WebException e){
				Debug.Log (e.Message);
				responceByteData = null;
				responceException = e;

				// A send failure returns here, before the response is ever requested.
				return responceByteData;
			}
		}
		try{
			// 通信レスポンスが帰ってきていたらバイナリに格納
			// レスポンスバイナリを得るために受け取り先のbyte配列numBytesを用意
			var numBytes = new byte[1024];
			AES aes = new AES();
			var res = (HttpWebResponse)webRequest.GetResponse ();
			var stream = res.GetResponseStream ();
			// メモリストリーム準備(responceBufferの代用)
			var resMemory = new MemoryStream ();
			int numRead = 0;
			
			// チャンクデータとして送信されてくるので、繰り返して受信
			do {
				// Appends whatever each Read returns until it returns 0 at the end of the stream,
				// so 2500 bytes may arrive as 1024, 1024 and 452.
				numRead = stream.Read (numBytes, 0, numBytes.Length);
				resMemory.Write (numBytes, 0, numRead);
			} while (numRead != 0);
			res.Close();
			
			// レスポンスバイナリに格納
			responceByteData = resMemory.ToArray ();
			try{
				// A decrypt error turns the whole reply into null, which in retrying mode causes
				// another attempt.
				if ( settingData.decryptFlg ) {
					responceByteData = aes.DecryptAES(responceByteData);
				}
			} catch ( System.Exception e ) {
				Debug.Log(e.ToString());
				responceException = e;
				responceByteData = null;
			}
			
		}catch(WebException e){
			
			// ProtocolError means the server answered with an error status. That response is
			// logged and closed, and the call still returns null.
			if ( e.Status == WebExceptionStatus.ProtocolError ) {
				// レスポンスがHTTPレスポンスの場合
				var res = (HttpWebResponse) e.Response;
				Debug.Log(res.ResponseUri);
				Debug.Log( (int) res.StatusCode);
				Debug.Log(res.StatusDescription);
				res.Close();
				
			}else{
				Debug.Log (e.Message);
			}
			
			responceByteData = null;
			responceException = e;
			
		}

		return responceByteData;
	}

	/// <summary>
	/// Ends the wait loop in preAction on this instance.
	/// </summary>
	public void releaseSuspend(){
		suspendFlg = false;
	}

	public void showErrDialog() {
		errDialog.SetActive(true);
	}
	public void clickConnectionErrRetry() {
		errDialog.SetActive(false);
		// Releases through GM.request, so preAction resumes only if that is the instance that is
		// waiting.
		GM.request.releaseSuspend();
	}

	public void clickConnectionErrQuit() {
		// Saves temporary game data before quitting the application.
		GameObject.Find("gameController").GetComponent<gameController>().saveTempData();
		Application.Quit();
	}

	// 共通データを取得する処理
	public IEnumerator getData(string dataUrl, string dataPath) {
		byte[] returnBytes = null;
		// Uses the cache first unless GM.DEBUG is set. A read error only logs and falls through to
		// the network.
		if ( !GM.DEBUG && GM.MyData.hasDownloadedData(dataPath) ) {
			try {
				returnBytes = GM.MyData.getDownloadedData(dataPath);
			} catch(Exception e) {
				Debug.Log(e.ToString());
			}
		}
		if ( returnBytes == null ) {
			// GET retries until bytes arrive, so the file saved here is a non-null decrypted
			// response.
			IEnumerator tempGetDataRequest = GET(dataUrl);
			yield return StartCoroutine(tempGetDataRequest);
			returnBytes = (byte[])tempGetDataRequest.Current;
			if ( !GM.DEBUG ) {
				GM.MyData.saveFile(dataPath, returnBytes);
			}
		}
		yield return returnBytes;
	}

	// 共通データを取得する処理
	public IEnumerator getDataFromServer(string dataUrl) {
		// Always fetches over the network, with no cache lookup or save.
		byte[] returnBytes = null;
		if ( returnBytes == null ) {
			IEnumerator tempGetDataRequest = GET(dataUrl);
			yield return StartCoroutine(tempGetDataRequest);
			returnBytes = (byte[])tempGetDataRequest.Current;
		}
		yield return returnBytes;
	}
	
	// 共通データを取得する処理
	public IEnumerator getImageTexture(string dataUrl, string dataPath) {
		// Loads the downloaded copy through a file URL, or uses dataUrl when debugging or when the
		// data is not yet downloaded.
		string checkPath = "file://" + GM.MyData.getDownloadDir() + dataPath;
		if ( GM.DEBUG || !GM.MyData.hasDownloadedData(dataPath) ) {
			checkPath = dataUrl;
		}
		WWW www = new WWW(checkPath);
		yield return www;
		// Saves only a fresh remote download that finished without error. This condition matches
		// the choice of source made above.
		if ( !GM.DEBUG && !GM.MyData.hasDownloadedData(dataPath) && string.IsNullOrEmpty(www.error) ) {
			GM.MyData.saveFile(dataPath, www.bytes);
		}
		yield return www.texture;
		// Disposal runs only if the caller advances the enumerator once more after taking the
		// texture.
		www.Dispose();
	}
	
	public IEnumerator getShareImageTexture(int imageNo){
		// For imageNo 5 the cache path is img/shareImage/5.png and the URL is GM.IMAGE_SHARE + 5/
		// + GM.LANGUAGE + .png.
		string dataPath = "img/shareImage/"+imageNo.ToString()+".png";
		string dataUrl = GM.IMAGE_SHARE + imageNo.ToString() + "/" + GM.LANGUAGE + ".png";
		string checkPath = "file://" + GM.MyData.getDownloadDir() + dataPath;
		if ( GM.DEBUG || !GM.MyData.hasDownloadedData(dataPath) ) {
			checkPath = dataUrl;
		}
		WWW www = new WWW(checkPath);
		yield return www;
		if ( !GM.DEBUG && !GM.MyData.hasDownloadedData(dataPath) && string.IsNullOrEmpty(www.error) ) {
			GM.MyData.saveFile(dataPath, www.bytes);
		}
		yield return www.texture; 
	}
}
