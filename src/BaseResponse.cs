/*
 * Serializable reply type holding two separate error-code fields.
 */
using System;
using UnityEngine;

[Serializable]
public class BaseResponse{
	public int errCode;
	public string message;

	//oauth fields
	public int error_code;
	public string error;
	public string error_description;
}
