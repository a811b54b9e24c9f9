/*
 * Tallies verification results by result code and derives totals from them.
 * AppGlobals.SendingResults.Count sets how many codes exist, and Add increments under a lock.
 */
using System.Windows.Forms;
using Common;
using Engine;
using Engine.SMTP;

namespace Verifier {
/// <summary>
/// Summary description for SendingManager.
/// </summary>
public class SendingManager {
	public int CountTotal;
	public string LastErrorAddress;
	public string LastOkAddress;	
	
	/// <summary>
	/// Indexed by result code; slot 1 counts successes.
	/// </summary>
	public int[] statescnt;

	public int CountFailedSendingOK;
	public int CountFailedSendingFailed;

	/// <summary>
	/// Sums every slot. For example {0,5,2,1,0,0} gives 8 processed, 5 OK and 3 failed.
	/// </summary>
	public int CountProcessed { get {
		int cnt = 0;
		for (int i = 0; i < this.statescnt.Length; i ++) {
			cnt += this.statescnt[i];
		}
		return cnt;
	}}

	public int CountOK {get{return statescnt[1];}}
	public int CountUnsubscribed {get{return statescnt[5];}}
	public int CountDuplicate {get{return statescnt[4];}}
	public int CountBadEmailAddress {get{return statescnt[3];}}
	public int CountUnknownError {get{return statescnt[2];}}
	/// <summary>
	/// Every code other than 1 counts as failed, including slot 0.
	/// </summary>
	public int CountFailed {get{return CountProcessed - statescnt[1];}}

	public void Add(int code) {
		// A code outside the array throws IndexOutOfRangeException. Reads of the counts take no
		// lock.
		lock (this) statescnt[code]++;
	}

	public SendingManager() {
		this.statescnt = new int[AppGlobals.SendingResults.Count];
	}
}
}
