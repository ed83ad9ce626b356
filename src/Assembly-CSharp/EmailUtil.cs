using System;
using UnityEngine;

namespace ralderix {
	public static class EmailUtil {

		// hands a mailto: link to the device's mail app
		public static void sendEmailByDefaultApp (string pSubject, string pBody, string pTo, string[] pCc) {
			Application.OpenURL (string.Format ("mailto:{0}?cc={1}&subject={2}&body={3}", pTo,
				Uri.EscapeDataString (string.Join (",", pCc)), Uri.EscapeDataString (pSubject), Uri.EscapeDataString (pBody)));
		}

		// no mail server is reachable from this build: it prints the mail it would send
		public static void sendEmailBySMTP (string pSubject, string pBody, string pTo, string[] pCc, string pFrom, string pPassword) {
			Debug.Log (string.Format ("EmailUtil SMTP from {0} to {1} cc {2}: {3}\n{4}", pFrom, pTo, string.Join (",", pCc), pSubject, pBody));
		}
	}
}
