/*
 * Handles a click on a server entry. It looks the server up by id; unless the result has id 0 or
 * status 4, it hides the list and shows the server's name and status. When the socket points at a
 * different address, it reconnects, stores the id as the last server and starts the login again
 * through Welcome.
 */
using UnityEngine;

public class ServerList : MonoBehaviour
{
    public int id;

    public void selectServer()
    {
        LoggerHelper.Log(id.ToString());

        Server server = ServerDao.getServer(id);

        if(server.id != 0 && server.status != 4)
        {
            GameObject loginServer = GameObject.Find("LoginServer");

            loginServer.transform.Find("server_list").gameObject.SetActive(false);

            loginServer.transform.Find("login_button").gameObject.SetActive(true);
            loginServer.transform.Find("server_label/name_label").GetComponent<UILabel>().text = server.name;
            
            loginServer.transform.Find("server_label/status_label").GetComponent<UILabel>().text = ServerDao.getServerStatus(server.status);



            loginServer.transform.Find("server_label").gameObject.SetActive(true);

            SocketManager socketManager = SocketManager.GetInstance();

            // Choosing the server already connected only updates the labels, with no reconnect,
            // save or new login.
            if(socketManager.getIp() != server.ip || socketManager.getPort() != server.port)
            {
                socketManager.close();
                socketManager.connect(server.ip, server.port);

                PlayerPrefs.SetInt("global.server.id", id);
                ApplicationInit.uiRoot.GetComponent<Welcome>().LoginGroup();
            }
        }
    }
}
