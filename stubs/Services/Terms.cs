// Stand-in for the terms of service and age verification SDK. It keeps the registered receivers
// and, on the first new session of a run, tells the one registered for the pending dialog, as the
// SDK does through a message to a named GameObject. It shows no terms and checks no age: showing
// and closing are only logged, and the age criteria are never reported.
using System.Collections.Generic;
using UnityEngine;

public static class Terms
{
    public enum AgeVerificationCallbackIdentifier
    {
        CRITERIAMET,
        CRITERIANOTMET,
        PENDINGDIALOGDISPLAY
    }

    public enum ComplianceLevel
    {
        FULLY_COMPLIANT
    }

    private class Receiver
    {
        public string mObjectName;
        public string mMethod;
    }

    private static Dictionary<AgeVerificationCallbackIdentifier, Receiver> sReceivers = new Dictionary<AgeVerificationCallbackIdentifier, Receiver>();
    private static bool sPendingDialogTold = false;

    public static void registerForTermsNotification(AgeVerificationCallbackIdentifier _id, string _objectName, string _method)
    {
        sReceivers[_id] = new Receiver { mObjectName = _objectName, mMethod = _method };
    }

    public static void initialiseTermsSession(bool _gdprAge, bool _gdprConsent, ComplianceLevel _level)
    {
        Debug.Log("Terms: session started");

        // The pending dialog is told once a run.
        Receiver receiver;
        if (sPendingDialogTold || !sReceivers.TryGetValue(AgeVerificationCallbackIdentifier.PENDINGDIALOGDISPLAY, out receiver))
            return;

        sPendingDialogTold = true;
        GameObject target = GameObject.Find(receiver.mObjectName);
        if (target != null)
        {
            target.SendMessage(receiver.mMethod, "pending dialog");
        }
    }

    public static void showTermsUI()
    {
        Debug.Log("Terms: terms shown");
    }

    public static void closeTermsSession()
    {
        Debug.Log("Terms: session closed");
    }
}
