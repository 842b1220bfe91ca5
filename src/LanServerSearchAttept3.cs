using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class LanServerSearchAttept3 : MonoBehaviour
{
    int server_port = 5000;             // Port for game
    int startup_port = 5100;            // Port for discovery of server

    string server_ip;
    /// <summary>
    /// Discovery uses a multicast group, so clients and host must share this address and
    /// startup_port.
    /// </summary>
    IPAddress group_address = IPAddress.Parse("224.0.0.224");

    UdpClient udp_client;
    IPEndPoint remote_end;

    bool startBrodcastHasRun;
    bool clientStartHasRun;


    void Start()
    {
        // Make sure to not destroy this object when changing scenes
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // How the server sends out IP
        if (Input.GetKeyDown(KeyCode.O))
        {
            StartBroadcast();
            DebugConsole.Log("Starting Game Server");
        }

        // How the client retrieves IP
        if (Input.GetKeyDown(KeyCode.P))
        {
            StartGameClient();
            DebugConsole.Log("Starting Game Client");
        }
    }

    // Called back when we recive a UDP packet
    public void ServerLookup(IAsyncResult ar)
    {
        // Ending the receive here gives the sender's address, which becomes the server IP; the
        // packet contents are not checked.
        udp_client.EndReceive(ar, ref remote_end);
        server_ip = remote_end.Address.ToString();
    }

    public void StartGameClient()
    {
        // The socket binds startup_port only once, since a second bind on the same port would
        // throw.
        if (!clientStartHasRun)
        {
            remote_end = new IPEndPoint(IPAddress.Any, startup_port);
            udp_client = new UdpClient(remote_end);
            udp_client.JoinMulticastGroup(group_address);
            // Only one receive is started, so just the first packet sets server_ip.
            udp_client.BeginReceive(ServerLookup, null);
            clientStartHasRun = true;
        }

        // server_ip fills in asynchronously, so pressing P again later shows it once it is known.
        if (server_ip == null)
            return;
        DebugConsole.Log(server_ip);             //This is the server IP

        DebugConsole.Log((server_port).ToString());
    }

    private void StartBroadcast()
    {
        DebugConsole.Log("Brodcast IP");
        // The sending socket is created once; each key press sends another packet.
        if (!startBrodcastHasRun)
        {
            udp_client = new UdpClient();
            udp_client.JoinMulticastGroup(group_address);
            remote_end = new IPEndPoint(group_address, startup_port);
            startBrodcastHasRun = true;
        }

        Byte[] send_bytes = Encoding.ASCII.GetBytes("GameServer");
        udp_client.Send(send_bytes, send_bytes.Length, remote_end);
    }
}
