/*
 * Pairs a mail record with a new-quest flag and a key.
 */
using UnityEngine;

public class MailShowData
{
    public S_MailData mailData;
    public bool IsNewQuest;
    public int Key;
}
