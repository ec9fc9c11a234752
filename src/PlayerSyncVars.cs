// Stands in for Mirror's weaver output: the Network* properties it generates for Player's [SyncVar] fields.
public partial class Player
{
    public string NetworkplayerName { get { return playerName; } set { playerName = value; } }
    public string NetworkplayerId { get { return playerId; } set { playerId = value; } }
}
