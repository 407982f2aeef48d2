/*
 * Wraps Unity's Java bridge to query the running Android app. The current activity is fetched once
 * through UnityPlayer and cached in a static field, and every method starts from it. The package
 * name, app label, package info and signature hash are read through the activity's PackageManager,
 * and a log message is passed to a method on the activity itself. Most Java calls sit in try
 * blocks that write AndroidJavaException to the Unity log and return a fallback such as "Not Set",
 * an empty string or null instead of throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

/**
* AndroidHelper
* 
* Performs native and java based actions for android platforms.
*/
public class AndroidHelper : MonoBehaviour
{

    /// <summary>
    /// Cached activity shared by all helpers; it stays null until a lookup succeeds.
    /// </summary>
    static AndroidJavaObject m_unityActivity = null;

    /**
    * GetUnityActivity()
    * Returns the main unity activity.
    * 
    * @param      null
    * @return     AndroidJavaObject m_unityActivity;
    */
    public static AndroidJavaObject GetUnityActivity()
    {

        // The lookup runs only while the cache is null, so after a failed lookup the next call
        // tries again.
        if (m_unityActivity == null)
        {

            try
            {
                AndroidJavaClass androidJava = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                m_unityActivity = androidJava.GetStatic<AndroidJavaObject>("currentActivity");
            }
            catch (AndroidJavaException ex)
            {
                Debug.Log("AndroidJavaException : " + ex.Message);
                m_unityActivity = null;
            }
        }

        return m_unityActivity;

    }



    /**
    * GetCurrentApplicationLabel()
    * 
    * Returns the current apps name.
    *
    * @param      null
    * @return     string applicationLabel;
    */
    public static string GetCurrentApplicationLabel()
    {

        // Stays "Not Set" when there is no activity; a Java exception replaces it with an empty
        // string, so callers can tell the two cases apart.
        string applicationLabel = "Not Set";

        // Each helper fetches the activity first and skips the Java calls when it is null, as
        // happens off Android or when the lookup failed.
        AndroidJavaObject unityAcitivity = AndroidHelper.GetUnityActivity();
        if (unityAcitivity != null)
        {
            try
            {

                string applicationPackage = GetCurrentPackageName();

                AndroidJavaObject packageManager = unityAcitivity.Call<AndroidJavaObject>("getPackageManager");
                // The label comes from the ApplicationInfo of this package's PackageInfo, and
                // toString turns the returned Java CharSequence into a C# string.
                AndroidJavaObject packageInfo    = packageManager.Call<AndroidJavaObject>("getPackageInfo", applicationPackage, 0);
                AndroidJavaObject applicationInfo  = packageInfo.Get<AndroidJavaObject>("applicationInfo");
                AndroidJavaObject applicationLabelObject = packageManager.Call<AndroidJavaObject>("getApplicationLabel", applicationInfo);
                applicationLabel = applicationLabelObject.Call<string>("toString");
            }
            catch (AndroidJavaException ex)
            {
                Debug.Log("AndroidJavaException : " + ex.Message);
                applicationLabel = string.Empty;
            }

        }

        return applicationLabel;
    }




    /**
    * GetCurrentApplicationSignature()
    * Returns the signature from the current application package
    * 
    * @param      null
    * @return     string apkSignature;
    */
    public static string GetCurrentApplicationSignature()
    {

        // MD5 HASH FOR THE ACTUAL APK SIGNATURE.

        string apkSignature = "Not Set";

        AndroidJavaObject unityAcitivity = AndroidHelper.GetUnityActivity();
        if (unityAcitivity != null)
        {
            try
            {
                string applicationPackage = GetCurrentPackageName();

                AndroidJavaObject packageManager = unityAcitivity.Call<AndroidJavaObject>("getPackageManager");
                // Only the PackageInfo requested with flag 64 has its signatures array read here,
                // and the hash below uses just the first entry.
                AndroidJavaObject[] apkSignaturesList = packageManager.Call<AndroidJavaObject>("getPackageInfo", applicationPackage, 64).Get<AndroidJavaObject[]>("signatures");

                AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", applicationPackage, 0);
                AndroidJavaObject applicationInfo = packageInfo.Get<AndroidJavaObject>("applicationInfo");
                AndroidJavaObject applicationLabelObject = packageManager.Call<AndroidJavaObject>("getApplicationLabel", applicationInfo);

                foreach (AndroidJavaObject rs in apkSignaturesList)
                {
                    int apkSingatureHashCode = rs.Call<int>("hashCode");
                }

                byte[] sigBytes = apkSignaturesList[0].Call<byte[]>("toByteArray");

                MD5 md5 = MD5.Create();

                byte[] theHashThing = sigBytes as byte[];
                byte[] computedHashResult = md5.ComputeHash(theHashThing);
                    
                // Each byte becomes two uppercase hex digits, so the 16-byte MD5 digest yields a
                // 32-character string; a byte of 10 is written as "0A".
                string sb_string = string.Empty;
                foreach (var i2 in computedHashResult)
                {
                    sb_string += i2.ToString("X2") + string.Empty;
                }

                apkSignature = sb_string;

            }
            catch (AndroidJavaException ex)
            {
                Debug.Log("Viking : " + ex.Message);
                // As with the label, an empty string marks a Java failure while "Not Set" marks a
                // missing activity.
                apkSignature = string.Empty;
            }

        }

        return apkSignature;
    }
    
    public static string GetCurrentPackageName()
    {

        // Returned unchanged both when there is no activity and when the Java call throws, since
        // the catch does not reset it.
        string applicationPackage = "Not Set";

        AndroidJavaObject unityAcitivity = AndroidHelper.GetUnityActivity();
        if (unityAcitivity != null)
        {
            try
            {
                applicationPackage = unityAcitivity.Call<string>("getPackageName");
            }
            catch (AndroidJavaException ex)
            {
                Debug.Log("AndroidJavaException : " + ex.Message);
            }
        }
        return applicationPackage;
    }

    /*
     * GetPackageInfo
     * 
     * Returns the PackageInfo for package-
     * 
     */
    public static AndroidJavaObject GetPackageInfo(string packageName)
    {

        AndroidJavaObject unityAcitivity = AndroidHelper.GetUnityActivity();
        // A null or empty name, a missing activity or a Java exception from getPackageInfo all
        // produce null.
        if (unityAcitivity != null && !string.IsNullOrEmpty(packageName))
        {
            AndroidJavaObject packageManager = unityAcitivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject packageInfo = null;

            try
            {
                packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
            }
            catch (AndroidJavaException ex)
            {
                Debug.Log("AndroidJavaException : " + ex.Message);
                packageInfo = null;
            }
            return packageInfo;

        }

        return null;
    }


    /**
     * ToastLength
     * 
     * Enum as toast duration TOAST.SHORT and TOAST.LONG
     * 
     */
    public enum ToastLength : int
    {
        SHORT = 0,
        LONG = 1
    };



    /**
    * PerformanceLog(string)
    * 
    * Log Performance
    */
    public static void PerformanceLog(string message)
    {

        AndroidJavaObject unityAcitivity = AndroidHelper.GetUnityActivity();
        if (unityAcitivity != null)
        {
            try
            {
                // Calls a Java method named logAndroidErrorMessage on the activity; if the
                // activity has no such method, the resulting Java exception is only logged.
                unityAcitivity.Call("logAndroidErrorMessage", message);
            }
            catch (AndroidJavaException ex)
            {
                Debug.Log("AndroidJavaException : " + ex.Message);
            }
        }

    }



}
