/*
 * Describes one request for wwwWrapper. The URL-only constructor makes a GET and the two-argument
 * one a POST with a body, and decryption and retry stay on until switched off.
 */
using UnityEngine;

public class WWWSetting {
	public bool isPost;
	public bool decryptFlg;
	public bool retryFlg;
	
	public string requestUrl;
	public object requestObj;


	
	public WWWSetting(string url){
		this.isPost = false;
		this.decryptFlg = true;
		this.retryFlg = true;
		requestUrl = url;
	}
	public WWWSetting(string url, object postData){
		this.isPost = true;
		this.decryptFlg = true;
		this.retryFlg = true;
		requestUrl = url;
		requestObj = postData;
	}
	public void setNoDecrypt(){
		this.decryptFlg = false;
	}
	public void setNoRetry(){
		this.retryFlg = false;
	}
}
