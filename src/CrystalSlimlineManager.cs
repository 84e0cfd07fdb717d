/*
 * Static wrappers let other scripts show, hide and query a native UI whose functions are linked
 * into the player binary itself ("__Internal"). The calls resolve only on builds that include that
 * native code.
 */
using UnityEngine;

using System.Runtime.InteropServices;

public class CrystalSlimlineManager : MonoBehaviour {
    
    // Bridge to Obj-C
    [DllImport ("__Internal", EntryPoint="closeCrystalSession")]
    private static extern void closeCrystalSession();
    [DllImport ("__Internal", EntryPoint="deactivateCrystalUI")]
    private static extern void deactivateCrystalUI();
    [DllImport ("__Internal", EntryPoint="isCrystalUIActive")]
    private static extern bool isCrystalUIActive();
    [DllImport ("__Internal", EntryPoint="activateCrystalUI")]
    private static extern void activateCrystalUI();

   	public static void ActivateCrystalUI()
   	{ 
	    activateCrystalUI();
   	}
   	 
   	public static void DeactivateCrystalUI()
   	{
	    deactivateCrystalUI();
	}

    public static bool IsCrystallUIActive()
    {
    	return isCrystalUIActive();
    }	
}
