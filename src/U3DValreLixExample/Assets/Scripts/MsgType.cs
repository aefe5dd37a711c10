/// <summary>Message types, parsed by name from a message's type.</summary>
public enum MsgType
{
    nouse,
    new_mail,
    notice,
    newActivity,
    actFirst,
    invite_msg,
    invited_by_friend,
    friend_msg,
    friend_add_success,
    friend_be_invited,
    buy_car,
    inapp_recharge,
    direct_purchased,
    battle_result,
    vote_over,
    battle_request
}
