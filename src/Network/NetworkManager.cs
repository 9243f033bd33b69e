/*
 * Keeps one socket session to the game server alive across scenes, sending commands and turning
 * received bytes back into frames. Callers open a session with CreateConnect or reuse it with
 * KeepConnect, passing a command and its arguments. ParameterToType stages those arguments, and
 * SendPacket serializes the command, checksums it and XOR-masks it before sending. Socket
 * callbacks only queue raw chunks. Once per frame, Update reassembles them into length-prefixed
 * frames, dispatches at most one frame to the handler for the loaded scene, and then acts on
 * m_CurrentStep. Handlers and socket events reach Update only through m_CurrentStep, which decides
 * whether to watch for a timeout, send pings, or fire the done and error callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LanneBex.Data;
using LanneBex.Global;
using LanneBex.Manager;
using LitJson;

namespace Network
{
	/// <summary>
	/// Only the first instance registers itself in instance, and it survives scene loads, so one
	/// session and one pair of callbacks serve every scene.
	/// </summary>
	public class NetworkManager : MonoBehaviour
	{
		/// <summary>
		/// Seconds without a send or receive after which TimeOut closes the socket and, while a
		/// step is active, raises NetworkError.
		/// </summary>
		public const float TimeOver = 50;				// 타임아웃
		public string DEV_IP;							// Test 서버
		public string Service_IP;						// 실제 서버
		public int Port;								// 서버 포트

		/// <summary>
		/// Minimum number of seconds between pings in the KeepConnecting step, compared against
		/// Time.time in SendPing.
		/// </summary>
		public float PingTime;                          // 핑타임 시간.
		/// <summary>
		/// CreateConnect uses this to choose between DEV_IP and Service_IP; PCS_DIRECT_LOGIN later
		/// replaces the address with a channel's address.
		/// </summary>
		public bool m_IsDev;							// Test/Real Server
		/// <summary>
		/// Invoked from Update for ReceiveDone and KeepReceiveDone, and by CheckChannelDisconnect;
		/// m_ResultCommand tells it which reply arrived.
		/// </summary>
		public DoneDele m_ReceiveDoneDele;		// 처리 완료후 반환 함수
		public DoneDele m_ErrorDoneDele;			// 에러시 반환 함수
		
		/// <summary>
		/// PCS_DIRECT_LOGIN indexes this list with its fourth argument to pick the IP and port, so
		/// the list must be filled before that call.
		/// </summary>
		public List<DorreniaPacket.ST_CHANNEL> m_ChannelList = new List<DorreniaPacket.ST_CHANNEL>();		// 채널 목록 정보.
		/// <summary>
		/// Staging slots that ParameterToType fills from the caller's arguments; each command
		/// writes only the first one to three entries.
		/// </summary>
		public uint[] m_unParameter = new uint[5];
		public ushort[] m_ushortParameter = new ushort[5];
		public byte[] m_bParameter = new byte[5];
				
		string CES_IP = "192.168.0.56";		// 업데이트 체크 서버 IP
		public AsyncSocket.AsyncSocketInterface m_Sock = null;
		public DorreniaPacket.CS_Packet m_CurrentCommand = new DorreniaPacket.CS_Packet();	// Socket 정보
		public DorreniaPacket.SC_Packet m_ResultCommand = new DorreniaPacket.SC_Packet();	// Socket 정보
		/// <summary>
		/// Drives Update. NetworkStep_None means no request is in flight, so a socket error or
		/// close in that state does not raise NetworkError.
		/// </summary>
		NetworkStep m_CurrentStep = NetworkStep.NetworkStep_None;	// 현재 수행중인 상태
		
		byte[] m_bPacket = null;							// 전송 패킷
		/// <summary>
		/// Holds the unfinished frame between chunks, and briefly the complete frame being
		/// dispatched; each handler nulls it once parsed.
		/// </summary>
		byte[] m_receivePacket = null;					// 임시 수신 패킷
		/// <summary>
		/// Parks the unfinished frame while ReceivePacket borrows m_receivePacket for a complete
		/// one.
		/// </summary>
		byte[] m_TempReceivePacket = null;					// 임시 수신 패킷
		/// <summary>
		/// Raw chunks queued by OnReceive and drained by ReceiveDataToPacket on the next Update.
		/// </summary>
		List<byte[]> m_OnReceivePacketList = new List<byte[]>();					// 실시간 받고 있는 패킷 리스트.
		/// <summary>
		/// Complete frames waiting for dispatch; Update takes one per frame from the front.
		/// </summary>
		List<byte[]> m_UsePacketList = new List<byte[]>();					// 실시간 받고 있는 패킷 리스트.
		List<byte[]> m_receivePacketList = new List<byte[]>();		// 수신 패킷 리스트
		
		string m_ConnectIP;						// 연결된 IP 정보
		int m_ConnectPort;						// 연결된 Port 정보
		/// <summary>
		/// Total length of the frame being assembled, read from its first two bytes.
		/// </summary>
		int m_nPacketLength = 0;				// 패킷 길이
		int m_nRecvLength = 0;
		public uint m_Version = 0;						// 선택 채널 버전
		public int m_nResult = 0;
		byte m_bDump;							// 받은 더미정보
		/// <summary>
		/// Index into s_CRC8Table where the body mask starts; it is set from the login reply and
		/// advanced after every send.
		/// </summary>
		byte m_bPwKey;							// 비밀번호 키
		float m_fStartTime = 0f;				// 타임 시간
		private float m_fCheckPingTime = 0f;                        // 핑맞춤 시간.

		/// <summary>
		/// Raised by OnReceive and by successful sends; TimeOut consumes it to restart the timeout
		/// clock.
		/// </summary>
		bool m_isSetTime = false;
		bool m_isCheckChannelDisconnect = false;
		/// <summary>
		/// Set by AddUsePacket when a following frame declares a length below the header size.
		/// </summary>
		bool m_isFrameError = false;				// 패킷 길이 오류

		/// <summary>
		/// A declared frame length below this is treated as a framing error and closes the
		/// connection.
		/// </summary>
		private const int PacketHeaderSize = 7;		// size(2) + cmd(2) + session(2) + comm(1)


		/// <summary>
		/// Sends at most one ping every PingTime seconds. It overwrites m_CurrentCommand, and
		/// SendPacket returns early for pings without touching m_CurrentStep, so the step stays
		/// KeepConnecting.
		/// </summary>
		private void SendPing()
		{
			if (Time.time - m_fCheckPingTime < PingTime) return;

			// 패킷 전송
			m_CurrentCommand = DorreniaPacket.CS_Packet.PCS_PING;
			m_fCheckPingTime = Time.time;
			SendPacket();	
		}

		/// <summary>
		/// Only queues data and leaves parsing to Update. m_isSetTime is marked first, so even a
		/// chunk rejected below restarts the timeout.
		/// </summary>
		private void OnReceive(object sender, AsyncSocket.AsyncSocketReceiveEventArgs e)
		{
			m_isSetTime = true;

			// Drops empty chunks and chunks whose byte count exceeds the buffer, since either
			// would make the copy below throw.
			if( e.ReceiveBytes < 1 || e.ReceiveData == null || e.ReceiveBytes > e.ReceiveData.Length )
				return;

			// Keeps all but the last received byte; with ReceiveBytes 10 the queued chunk is 9
			// bytes.
			byte[] recvData = new byte[e.ReceiveBytes-1];
			Array.Copy( e.ReceiveData, 0, recvData, 0, e.ReceiveBytes-1 );

			m_OnReceivePacketList.Add( recvData );
			
		}
		
		/// <summary>
		/// Swaps the callbacks for the next reply and restarts the timeout clock without sending
		/// anything.
		/// </summary>
		public void SetDoneDelegate( DoneDele recvDele, DoneDele errorDele )
		{
			m_ReceiveDoneDele = recvDele;
			m_ErrorDoneDele = errorDele;
			m_fStartTime = Time.time;
		}
		
		/// <summary>
		/// Sends another command over the socket that CreateConnect opened. parameters[0] must be a
		/// boxed CS_Packet, and the remaining arguments must match the casts in ParameterToType.
		/// With no socket it only calls the error callback and leaves m_CurrentStep as it was.
		/// </summary>
		public void KeepConnect( params object[] parameters )
		{
			if (m_Sock == null)
			{
				if(m_ErrorDoneDele != null) 
					m_ErrorDoneDele();
				return;
			}
			
			m_bPacket = null;
			m_nPacketLength = 0;
			
			m_CurrentCommand = (DorreniaPacket.CS_Packet)parameters[0];
			// Stays PSC_NOT until a handler records the command of the reply it dispatched.
			m_ResultCommand = DorreniaPacket.SC_Packet.PSC_NOT;
			
			// 파라미터로 판단 후 패킷 처리
			ParameterToType( parameters );	

			// 패킷 전송
			SendPacket();		
		}
		
		/// <summary>
		/// Reassembles queued chunks into frames. With no frame in progress, a chunk must begin
		/// with the 2-byte length; otherwise the chunk is appended to the partial frame and split
		/// again using the remembered length. Only the first complete frame is dispatched per call,
		/// so a burst of N frames takes N Updates.
		/// </summary>
		void ReceiveDataToPacket()
		{
			for(int i=0 ; i<m_OnReceivePacketList.Count ; ++i)
			{
				byte[] dataRecieve = m_OnReceivePacketList[i];

				if(m_receivePacket == null)
				{
					// With no partial frame yet, a chunk too short to hold a length is skipped
					// rather than kept.
					if(dataRecieve.Length < 2)
						continue;

					// BitConverter reads in the machine's byte order; on a little-endian device,
					// bytes 09 00 give a length of 9.
					m_nPacketLength = BitConverter.ToUInt16( dataRecieve, 0 );
					if(m_nPacketLength < PacketHeaderSize)
					{
						CloseOnFrameError();
						return;
					}
					m_receivePacket = AddUsePacket(dataRecieve, m_nPacketLength);
				}
				else
				{
					// Appends the new chunk to the partial frame and re-splits the result;
					// m_nPacketLength still holds the length read when that frame began.
					int recSize = m_receivePacket.Length + dataRecieve.Length;
					byte[] dataTemp = new byte[recSize];
					Array.Copy( m_receivePacket, 0, dataTemp, 0, m_receivePacket.Length );
					Array.Copy( dataRecieve, 0, dataTemp, m_receivePacket.Length, dataRecieve.Length );
					m_receivePacket = null;
					m_receivePacket = AddUsePacket(dataTemp, m_nPacketLength );
				}

				// A bad length found inside a chunk stops the whole batch, and CloseOnFrameError
				// discards the remaining queued chunks.
				if(m_isFrameError)
				{
					CloseOnFrameError();
					return;
				}
			}

			if(m_OnReceivePacketList.Count > 0)
				m_OnReceivePacketList.Clear();

			if(m_UsePacketList.Count > 0)
			{
				// ReceivePacket and the handlers read and null m_receivePacket, so the unfinished
				// frame is set aside here and restored after dispatch.
				m_TempReceivePacket = m_receivePacket;		// unfinished next frame, kept
				m_receivePacket = m_UsePacketList[0];

				ReceivePacket();
				m_UsePacketList.RemoveAt(0);
				m_receivePacket = m_TempReceivePacket;
				m_TempReceivePacket = null;
			}

		}

		/// <summary>
		/// Resets all framing state so the next connection starts on a frame boundary, then closes
		/// the socket. An idle manager stays NetworkStep_None; otherwise Update reports
		/// NetworkError on its next run.
		/// </summary>
		private void CloseOnFrameError()
		{
			m_isFrameError = false;
			m_receivePacket = null;
			m_nPacketLength = 0;
			m_OnReceivePacketList.Clear();
			m_UsePacketList.Clear();

			if( m_Sock != null )
				m_Sock.Close();

			if( m_CurrentStep != NetworkStep.NetworkStep_None )
				m_CurrentStep = NetworkStep.NetworkError;
		}
		 
		/// <summary>
		/// Splits desData at copyLength. An exact fit is queued whole and null is returned. A
		/// longer buffer has its first frame queued and the rest handled recursively. A shorter
		/// buffer is returned as the partial frame, with m_nPacketLength updated. Example: 20 bytes
		/// with copyLength 9 queue bytes 0–8, read the next length at bytes 10–11 (say 12), and
		/// recurse on the 10 bytes from index 10, which come back as a partial frame expecting 12.
		/// </summary>
		byte[] AddUsePacket( byte[] desData, int copyLength )
		{
			byte[] resultData = null;
			
			if( desData.Length == copyLength )
			{
				m_UsePacketList.Add( desData );
			}
			else if ( desData.Length > copyLength )
			{
				byte[] bUsePacket = new byte[copyLength];
				
				Array.Copy( desData, 0, bUsePacket, 0, copyLength );
				m_UsePacketList.Add(bUsePacket);
				
				bUsePacket = null;
				// The next length is read one byte past the end of the current frame, so the byte
				// at index copyLength belongs to neither frame.
				int lengthIndex = copyLength+1;
				// With fewer than two bytes left, no length can be read; those bytes are dropped
				// and no partial frame is kept.
				if( desData.Length - lengthIndex < 2 )
					return null;

				copyLength = BitConverter.ToUInt16( desData, lengthIndex );
				// Sets a flag for ReceiveDataToPacket instead of closing here, since this call may
				// be deep in the recursion.
				if( copyLength < PacketHeaderSize )
				{
					m_isFrameError = true;
					return null;
				}
				
				byte[] remainData = null;
				
				int copyLenth2 = desData.Length - lengthIndex;
				
				remainData = new byte[copyLenth2];
				
				Array.Copy( desData, lengthIndex, remainData, 0, copyLenth2 );
				
				resultData = AddUsePacket( remainData, copyLength );
			}
			else
			{
				resultData = desData;
				m_nPacketLength = copyLength;
			}

			return resultData;
		}

		/// <summary>
		/// Routes the frame by the loaded scene, so the same command can be parsed differently in
		/// each scene. In a scene not listed, no handler runs, and the frame is lost when
		/// ReceiveDataToPacket restores the partial buffer.
		/// </summary>
		void ReceivePacket( )
		{
			ushort command = DorreniaPacket.GetCommandFromHeader( m_receivePacket );			

			switch(Application.loadedLevel)
			{
			case (int)SceneLevel.SCENE_LOGIN:
				ProcReceiveLogin( command );
				break;
			case (int)SceneLevel.SCENE_MAINMENU:
				ProcReceiveMainMenu( command );
				break;
			case (int)SceneLevel.SCENE_BATTLEMENU:
				ProcReceiveBattleMenu( command );
				break;
			case (int)SceneLevel.SCENE_BATTLE:
				ProcReceiveBattle( command );
				break;
			case (int)SceneLevel.SCENE_SINGLE:
			case (int)SceneLevel.SCENE_VOICECONTROL:
			case (int)SceneLevel.SCENE_FOLLOWME:
				ProcReceiveSingle( command );
				break;
			}
		}

		/// <summary>
		/// Handles the login handshake. Each case parses m_receivePacket, nulls it, records the
		/// command in m_ResultCommand and sets the step that Update acts on next. KeepReceiveDone
		/// keeps the session alive after the callback, while ReceiveDone returns the manager to
		/// idle.
		/// </summary>
		void ProcReceiveLogin( ushort command )
		{
			switch( (DorreniaPacket.SC_Packet)command )
			{
			case DorreniaPacket.SC_Packet.PSC_CH_DO_LOGIN:
			case DorreniaPacket.SC_Packet.PSC_DO_DIRECT_LOGIN:
				{
					DorreniaPacket.SCDoLogin packet = new DorreniaPacket.SCDoLogin( m_receivePacket );
					m_receivePacket = null;
					
					if( packet.result == DorreniaPacket.TYPE_PSC_CH_DO_LOGIN.TYPE_PSC_CH_DO_LOGIN_OK )
					{
						m_bDump = packet.bDump;
						// The mask key is the received byte XORed with 183, the same value that
						// seeds GetKeyByte; every later SendFinish uses this key.
						m_bPwKey = (byte)(packet.bPwKey ^ 0xB7);
						
						// On success SendPacket sends m_CurrentCommand with the new key and the
						// timeout keeps running; no callback fires yet, so m_ResultCommand is left
						// unset.
						m_CurrentStep = NetworkStep.CheckTimeOut;
						SendPacket();
					}
					else
					{					
						// A rejected login ends the request: ReceiveDone fires the callback once
						// and then returns to NetworkStep_None.
						m_ResultCommand = (DorreniaPacket.SC_Packet)command;
						m_CurrentStep = NetworkStep.ReceiveDone;
					}

				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_CH_USER_LOGIN:
				{
					DorreniaPacket.SCChannelLogin packet = new DorreniaPacket.SCChannelLogin( m_receivePacket );
					m_receivePacket = null;
					
					if( packet.result == DorreniaPacket.TYPE_PSC_CH_USER_LOGIN.TYPE_PSC_CH_USER_LOGIN_OK )
					{
						// A successful channel login chains straight into the server-list request
						// without a callback; the reply arrives as PSC_CH_SERVER_LIST.
						m_CurrentCommand = DorreniaPacket.CS_Packet.PCS_CH_SERVER_LIST;
						
						m_CurrentStep = NetworkStep.KeepSend;
						SendPacket();
					}
					else
					{
						m_ResultCommand = (DorreniaPacket.SC_Packet)command;
						m_CurrentStep = NetworkStep.ReceiveDone;
					}
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_CH_SERVER_LIST:
				{
					DorreniaPacket.ChannelList( m_receivePacket );
					m_receivePacket = null;
					
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
			
			case DorreniaPacket.SC_Packet.PSC_DIRECT_LOGIN:
				{
					DorreniaPacket.GameLogin( m_receivePacket );
					m_receivePacket = null;
					
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_NICKNAME_UPDATE:
				{
					DorreniaPacket.UpdateNickname( m_receivePacket );
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
                break;

            case DorreniaPacket.SC_Packet.PSC_INV_ITEM:
                {
                    DorreniaPacket.InventoryItem(m_receivePacket);
                    m_receivePacket = null;

                    m_ResultCommand = (DorreniaPacket.SC_Packet)command;
                    m_CurrentStep = NetworkStep.KeepReceiveDone;
                }
                break;

            case DorreniaPacket.SC_Packet.PSC_ITEM_SLOT_LIST:
                {
                    DorreniaPacket.QuickSlotList(m_receivePacket);
                    m_receivePacket = null;

                    m_ResultCommand = (DorreniaPacket.SC_Packet)command;
                    m_CurrentStep = NetworkStep.KeepReceiveDone;
                }
                break;

            case DorreniaPacket.SC_Packet.PSC_ITEM_SLOT_OUT:
                {
                    DorreniaPacket.ItemQuickSlotOut(m_receivePacket);
                    m_receivePacket = null;

                    m_ResultCommand = (DorreniaPacket.SC_Packet)command;
                    m_CurrentStep = NetworkStep.KeepReceiveDone;
                }
                break;

			// Unknown commands are discarded unparsed but still reported, so the callback can
			// inspect m_ResultCommand.
			default:
				{
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
			}
		}

		/// <summary>
		/// Same dispatch pattern for the main menu, with shop and inventory replies added. The
		/// login cases differ from ProcReceiveLogin: the step becomes CheckTimeOut whatever the
		/// result, and a failed channel login reaches ReceiveDone without setting m_ResultCommand.
		/// </summary>
		void ProcReceiveMainMenu( ushort command )
		{			
			switch( (DorreniaPacket.SC_Packet)command )
			{
			case DorreniaPacket.SC_Packet.PSC_CH_DO_LOGIN:
			case DorreniaPacket.SC_Packet.PSC_DO_DIRECT_LOGIN:
				{
					DorreniaPacket.SCDoLogin packet = new DorreniaPacket.SCDoLogin( m_receivePacket );
					m_receivePacket = null;
						
					if( packet.result == DorreniaPacket.TYPE_PSC_CH_DO_LOGIN.TYPE_PSC_CH_DO_LOGIN_OK )
					{
						m_bDump = packet.bDump;
						m_bPwKey = (byte)(packet.bPwKey ^ 0xB7);
						
						SendPacket();
					}
					
					// Set after SendPacket, so it replaces whatever step the send chose.
					m_CurrentStep = NetworkStep.CheckTimeOut;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_CH_USER_LOGIN:
				{
					DorreniaPacket.SCChannelLogin packet = new DorreniaPacket.SCChannelLogin( m_receivePacket );
					m_receivePacket = null;
					
					if( packet.result == DorreniaPacket.TYPE_PSC_CH_USER_LOGIN.TYPE_PSC_CH_USER_LOGIN_OK )
					{
						// Stores the result code for callers; only the success path writes it.
						m_nResult = (int)packet.result;
						m_CurrentCommand = DorreniaPacket.CS_Packet.PCS_CH_SERVER_LIST;
						
						m_CurrentStep = NetworkStep.KeepSend;
						SendPacket();
					}
					else
					{
						m_CurrentStep = NetworkStep.ReceiveDone;
					}
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_CH_SERVER_LIST:
				{
					DorreniaPacket.ChannelList( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

            // 인벤 (장착 탭)
			case DorreniaPacket.SC_Packet.PSC_INV_ITEM:
				{
					DorreniaPacket.InventoryItem( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
                break;

            // 인벤 (장착 탭)
			case DorreniaPacket.SC_Packet.PSC_ITEM_SLOT_LIST:
				{
					DorreniaPacket.QuickSlotList( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
                break;

            // 인벤 (장착 탭) : 장착되어 있던 아이템이 해제되면.. : 대체 아이템이 있다면, 해당 슬롯이 갱신되므로 여기선 뿌려줄필요가 없다.
            case DorreniaPacket.SC_Packet.PSC_ITEM_SLOT_OUT:
                {
                    DorreniaPacket.ItemQuickSlotOut(m_receivePacket);
                    m_receivePacket = null;
                    m_ResultCommand = (DorreniaPacket.SC_Packet)command;
                    m_CurrentStep = NetworkStep.KeepReceiveDone;        // void KeepConnect -> ReceiveDone() 콜백
                }
                break;

            // 인벤 (장착 탭) : 장착 아이템이 해제되어.. 디폴트 아이템 장착되면
            case DorreniaPacket.SC_Packet.PSC_ITEM_SLOT_IN:
                {
                    DorreniaPacket.ItemQuickSlotIn(m_receivePacket);
                    m_receivePacket = null;
                    m_ResultCommand = (DorreniaPacket.SC_Packet)command;
                    m_CurrentStep = NetworkStep.KeepReceiveDone;        // void KeepConnect -> ReceiveDone() 콜백
                }
                break;

            // 샵페이지 :
			case DorreniaPacket.SC_Packet.PSC_SHOP_ITEM:
				{
					DorreniaPacket.ShopItem( m_receivePacket );
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

            // 샵페이지 : 골드 충전
			case DorreniaPacket.SC_Packet.PSC_SALE_DRON_POINT:
				{
					DorreniaPacket.BuyGold( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

            // 샵페이지 : 아이템 구매
            case DorreniaPacket.SC_Packet.PSC_ITEM_BUY_NEW:
				{
					DorreniaPacket.BuyItem( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
                break;

            // 인벤 (교체 물품 탭)
			case DorreniaPacket.SC_Packet.PSC_ITEM_DEL:
				{
					DorreniaPacket.DeleteItem( m_receivePacket );
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
                break;

			default:
				{
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
			}
		}

		/// <summary>
		/// Room-lobby replies: membership, drone and team changes, readiness and start, plus the
		/// shared inventory and shop cases. Each case ends in KeepReceiveDone, so the connection
		/// stays up for the next event.
		/// </summary>
		void ProcReceiveBattleMenu( ushort command )
		{
			switch( (DorreniaPacket.SC_Packet)command )
			{
				case DorreniaPacket.SC_Packet.PSC_ROOM_CREATE:
				{
					DorreniaPacket.CreateRoom( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_ROOM_IN:
				{
					DorreniaPacket.RoomIn( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_MEMBER_IN:
				{
					DorreniaPacket.MemberIn( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_MEMBER_OUT:
				{
					DorreniaPacket.MemberOut( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_MEMBER_DRON:
				{
					DorreniaPacket.ChangeMemberDrone( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_ROOM_OUT:
				{
					DorreniaPacket.RoomOut( m_receivePacket );
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_DRON_CHARTERS:
				{
					DorreniaPacket.ChangeMyDrone( m_receivePacket );
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_TEAM_CHANGE:
				{
					DorreniaPacket.ChangeTeam( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_WAR_READY:		//배치완료
				{
					DorreniaPacket.BattleReady( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_WAR_START:		// 게임시작
				{
					DorreniaPacket.BattleStart( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
            case DorreniaPacket.SC_Packet.PSC_ITEM_SLOT_IN:     // 아이템 장착.(자주쓰는 아이템) 장착
				{
					DorreniaPacket.ItemQuickSlotIn( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_ITEM_SLOT_OUT:	// 아이템 장착.(자주쓰는 아이템) 해제
				{
					DorreniaPacket.ItemQuickSlotOut( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_INV_ITEM:
				{
					DorreniaPacket.InventoryItem( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}	
				break;
				
			case DorreniaPacket.SC_Packet.PSC_ITEM_SLOT_LIST:
				{
					DorreniaPacket.QuickSlotList( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_ITEM_DEL:
				{
					DorreniaPacket.DeleteItem( m_receivePacket );
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_SALE_DRON_POINT:
				{
					DorreniaPacket.BuyGold( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_ITEM_BUY_NEW:
				{
					DorreniaPacket.BuyItem( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			default:
				{
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				}
		}

		/// <summary>
		/// In-battle replies. Every case, including the default, sets KeepReceiveDone, so server
		/// pushes reach the callback without a request and the session then returns to pinging.
		/// </summary>
		void ProcReceiveBattle( ushort command )
		{				
			switch( (DorreniaPacket.SC_Packet)command )
			{
				case DorreniaPacket.SC_Packet.PSC_WAR_TIME_HP:
				{
					DorreniaPacket.BattleTimeHp( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_ROOM_OUT:
				{
					DorreniaPacket.RoomOut( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_WAR_END:
				{
					DorreniaPacket.BattleEnd( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_WAR_ATTACK:
				{
					DorreniaPacket.UnderAttack( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;					
				}
				break;					
				
			case DorreniaPacket.SC_Packet.PSC_WAR_TIME:
				{
					DorreniaPacket.BattleTime( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_WAR_USER_DIE:
				{
					DorreniaPacket.BattleUserDie( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
			
			case DorreniaPacket.SC_Packet.PSC_WAR_HP:
				{
					DorreniaPacket.ItemHeal( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;	
				
			case DorreniaPacket.SC_Packet.PSC_LOADING_END:
				{
					DorreniaPacket.BattleLoadingEnd( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_FREE_FLIGHT:
				{
					DorreniaPacket.FlightExperience( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_MEMBER_IN:
				{
					DorreniaPacket.MemberIn( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;				
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_MEMBER_OUT:
				{
					DorreniaPacket.MemberOut( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;				
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_MEMBER_DRON:
				{
					DorreniaPacket.ChangeMemberDrone( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_DRON_CHARTERS:
				{
					DorreniaPacket.ChangeMyDrone( m_receivePacket );
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_TEAM_CHANGE:
				{
					DorreniaPacket.ChangeTeam( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
				
			case DorreniaPacket.SC_Packet.PSC_WAR_READY:
				{
					DorreniaPacket.BattleReady( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_ITEM_SLOT_IN:     // 아이템 장착.
				{
					DorreniaPacket.ItemQuickSlotIn( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			case DorreniaPacket.SC_Packet.PSC_ITEM_SLOT_OUT:
				{
					DorreniaPacket.ItemQuickSlotOut( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			default:
				{
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
			}
		}
		
		/// <summary>
		/// Single-play scenes parse only PSC_FREE_FLIGHT; any other command is reported unparsed.
		/// </summary>
		void ProcReceiveSingle( ushort command )
		{
			switch( (DorreniaPacket.SC_Packet)command )
			{
			case DorreniaPacket.SC_Packet.PSC_FREE_FLIGHT:
				{
					DorreniaPacket.FlightExperience( m_receivePacket );
					m_receivePacket = null;
						
					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;

			default:
				{
					m_receivePacket = null;

					m_ResultCommand = (DorreniaPacket.SC_Packet)command;
					m_CurrentStep = NetworkStep.KeepReceiveDone;
				}
				break;
			}
		}
		
		/// <summary>
		/// Parses the version JSON. All three keys are read, but only the android value is stored,
		/// converted with Convert.ToInt32, which throws on non-numeric text.
		/// </summary>
		void ResultVersionJson(string jsonVer)
		{
			JsonData json = JsonMapper.ToObject(jsonVer);
			
			string version = json["version"].ToString();
			string android = json["android"].ToString();
			string ios = json["ios"].ToString();
			
			GlobalInstance.Instance.WebVersionCode = System.Convert.ToInt32(android);
		}
	
		/// <summary>
		/// During a request, a socket error becomes NetworkError and the socket is closed. When
		/// idle, only the reference is dropped, so the next CreateConnect builds a fresh socket
		/// without releasing this one.
		/// </summary>
		void OnError(object sender, AsyncSocket.AsyncSocketErrorEventArgs e)
		{
			if (m_Sock == null) return;

			if( m_CurrentStep != NetworkStep.NetworkStep_None ) 
			{
				m_CurrentStep = NetworkStep.NetworkError;
				
				m_Sock.Close();
			}
			else
				if (m_Sock != null)
					m_Sock = null;
		}
		
		private void OnConnet(object sender, AsyncSocket.AsyncSocketConnectionEventArgs e)
		{
		}
		
		/// <summary>
		/// Clearing m_Sock here is what CheckChannelDisconnect polls for; during an active request
		/// the close also becomes NetworkError.
		/// </summary>
		private void OnClose(object sender, AsyncSocket.AsyncSocketConnectionEventArgs e)
		{
			if( m_Sock != null )
				m_Sock = null;
			
			if( m_CurrentStep != NetworkStep.NetworkStep_None ) 
				m_CurrentStep = NetworkStep.NetworkError;
		}
		
		private void OnSend(object sender, AsyncSocket.AsyncSocketSendEventArgs e)
		{
		}
		
		/// <summary>
		/// Only the first instance registers itself and is kept across scene loads, which matters
		/// because ReceivePacket switches on the loaded scene.
		/// </summary>
		void Awake()
		{
			if(instance == null)
			{
				instance = this;
				
				useGUILayout = false;
				m_ReceiveDoneDele = null;
				m_ErrorDoneDele = null;
				m_Sock = null;
				
				m_CurrentStep = NetworkStep.NetworkStep_None;
				
				DontDestroyOnLoad(gameObject);
			}			
		}
		
		/// <summary>
		/// Drops the socket reference without closing the socket; SuppressFinalize stops the
		/// runtime from running that object's finalizer.
		/// </summary>
		void OnApplicationQuit()
		{	
			if(m_Sock != null)
			{
				GC.SuppressFinalize(m_Sock);
				m_Sock = null;
			}
		}

		/// <summary>
		/// Runs every frame. It first reassembles and dispatches received data, then acts on the
		/// step set by handlers, socket events and sends. Each done step is reset before its
		/// callback runs, so a callback can start a new request by changing the step.
		/// </summary>
		void Update()
		{
			ReceiveDataToPacket();

			switch( m_CurrentStep )
			{
			// While waiting for a reply, only the timeout is checked.
			case NetworkStep.CheckTimeOut:
			case NetworkStep.KeepSend:
				TimeOut();
				break;

			case NetworkStep.KeepConnecting:
				SendPing();
				break;

			case NetworkStep.KeepReceiveDone:
				// Switches to KeepConnecting before the callback so a callback that sends again
				// can override it; afterwards SendPing keeps the link alive.
				m_CurrentStep = NetworkStep.KeepConnecting;
				if( m_ReceiveDoneDele != null )
					m_ReceiveDoneDele();
				break;

			case NetworkStep.NetDisconnected:
				if( m_Sock != null )
					m_Sock.Close();
				m_CurrentStep = NetworkStep.NetworkStep_None;
				break;

			case NetworkStep.ReceiveDone:
				m_CurrentStep = NetworkStep.NetworkStep_None;
				if( m_ReceiveDoneDele != null )
					m_ReceiveDoneDele();
				break;

			// SendPacket maps a failed retry to ErrorDone instead of NetworkError, so the step
			// leaves RetrySend after one attempt either way.
			case NetworkStep.RetrySend:
				SendPacket();
				break;

			case NetworkStep.NetworkError:
				m_CurrentStep = NetworkStep.NetworkStep_None;
				if( m_ErrorDoneDele != null )
					m_ErrorDoneDele();

				// Chunks received before the error are discarded so they are not parsed as part of
				// the next connection.
				if( m_OnReceivePacketList.Count > 0 )
					m_OnReceivePacketList.Clear();
				break;
			}
		}
		
		/// <summary>
		/// Measures silence: any receive or successful send restarts the clock on the next call.
		/// Example: a send at t=10 followed by no data closes the socket once Time.time passes
		/// about 60, and Update then reports NetworkError.
		/// </summary>
		public void TimeOut()
		{
			if( m_isSetTime )
			{
				m_isSetTime = false;
				
				m_fStartTime = Time.time;
			}
			else
			{
				if ( Time.time - m_fStartTime > TimeOver )
				{
					if(m_Sock != null)
						m_Sock.Close();
					
					if( m_CurrentStep != NetworkStep.NetworkStep_None ) 
						m_CurrentStep = NetworkStep.NetworkError;
				}
			}
		}
		
		
		/// <summary>
		/// Opens a new connection for the first command. Callbacks and the timeout clock are set
		/// before connecting. The default address is chosen before ParameterToType so
		/// PCS_DIRECT_LOGIN can replace it with a channel address. Nothing is sent here: the first
		/// send follows the server's PSC_CH_DO_LOGIN or PSC_DO_DIRECT_LOGIN reply, which supplies
		/// the mask key.
		/// </summary>
		public void CreateConnect( DoneDele doneClose, DoneDele errorClose, params object[] parameters )
		{
			// Releasing first detaches the old socket's events, so closing that socket cannot null
			// the new m_Sock or raise NetworkError.
			if (m_Sock != null) ReleaseSocket();
			m_isSetTime = false;
			
			m_bPacket = null;
			m_nPacketLength = 0;
			
			m_ReceiveDoneDele = doneClose;
			m_ErrorDoneDele = errorClose;
			
			m_CurrentCommand = (DorreniaPacket.CS_Packet)parameters[0];
			m_ResultCommand  = DorreniaPacket.SC_Packet.PSC_NOT;
			
			m_CurrentStep = NetworkStep.CheckTimeOut;
			
			m_fStartTime = Time.time;
			
			m_ConnectIP = ( m_IsDev == true ) ? DEV_IP : Service_IP;
			m_ConnectPort = Port;
			
			// 파라미터로 판단 후 패킷 처리
			ParameterToType( parameters );
			
			// A failed connect only closes the socket. The step is already CheckTimeOut, so if no
			// other event follows, TimeOut raises NetworkError after TimeOver seconds.
			if( false == Connect( ) )
			{
				if(m_Sock!=null)
					m_Sock.Close();
			}			
		}
		
		/// <summary>
		/// Copies command-specific arguments from parameters[1] onward into the staging arrays. The
		/// casts unbox, so each argument must be boxed as exactly the listed type; passing an int
		/// where (uint) is expected throws InvalidCastException. Commands not listed take no
		/// arguments.
		/// </summary>
		void ParameterToType( params object[] parameters )
		{
			switch( m_CurrentCommand )
			{
			case DorreniaPacket.CS_Packet.PCS_DIRECT_LOGIN:
				{
					m_unParameter[0] = (uint)parameters[1];
					m_unParameter[1] = (uint)parameters[2];
					int nIndex = (int)parameters[3];
					
					// Overrides the address chosen in CreateConnect; an index outside
					// m_ChannelList throws.
					m_ConnectIP = m_ChannelList[nIndex].IP;
					m_ConnectPort = m_ChannelList[nIndex].port;
				}
				break;

			case DorreniaPacket.CS_Packet.PCS_CLIENT_DISCONNECT:
				m_CurrentStep = NetworkStep.NetworkStep_None;
				break;

			case DorreniaPacket.CS_Packet.PCS_ROOM_IN:			// 방에 들어갑니다.(참가 버튼), sub_ off안에 (초이스 버튼)
				{
					m_unParameter[0] = (uint)parameters[1];
				}
				break;			
			case DorreniaPacket.CS_Packet.PCS_ITEM_DEL:
				{
					m_unParameter[0] = (uint)parameters[1];
				}
				break;

			case DorreniaPacket.CS_Packet.PCS_WAR_HP:
				{
					m_bParameter[0] = (byte)parameters[1];
					m_unParameter[0] = (uint)parameters[2];
					
					m_unParameter[1] = (uint)parameters[3];
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_DRON_CHARTERS:
				{
					// 보유 드론 번호.
					m_bParameter[0] = (byte)parameters[1];
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_ROOM_GAME_MODE:
			case DorreniaPacket.CS_Packet.PCS_TEAM_CHANGE:
				{
					m_bParameter[0] = (byte)parameters[1];
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_WAR_READY:
				{
					m_bParameter[0] = (byte)parameters[1];
				}
				break;

			case DorreniaPacket.CS_Packet.PCS_ITEM_SLOT_OUT:
				// 아이템 해제.
				{
					m_bParameter[0] = (byte)parameters[1];
					m_bParameter[1] = (byte)parameters[2];
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_WAR_ATTACK:
				{
					m_unParameter[0] = (uint)parameters[1]; 		// 몬스터 ID
					m_unParameter[1] = (uint)parameters[2];			// 총알 ID
					m_ushortParameter[0] = (ushort)parameters[3];						// 데미지
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_WAR_TIME_HP:
				{
					m_bParameter[0] = (byte)parameters[1];
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_ITEM_BUY_NEW:
				{
					// PETT_ID
					m_unParameter[0] = (uint)parameters[1];
					m_bParameter[0] = (byte)parameters[2];
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_SALE_DRON_POINT:
				{
					m_bParameter[0] = (byte)parameters[1];
				}
				break;
			
			case DorreniaPacket.CS_Packet.PCS_FREE_FLIGHT:
				{
					m_bParameter[0] = (byte)parameters[1];
				}
				break;
			case DorreniaPacket.CS_Packet.PCS_ITEM_SLOT_IN:
				{
					// PETT_ID
					m_unParameter[0] = (uint)parameters[1];
					// 아이템 타입에 대한 아이템 슬롯 정보
					m_bParameter[0] = (byte)parameters[2];
					// 장착할 아이템 슬롯정보
					m_bParameter[1] = (byte)parameters[3];
				}
				break;
			}
		}
		
		// Socket 관리 메서드
		public void CloseReservation()
		{
			// Closes without changing the step; OnClose, if raised, then drops m_Sock and, during
			// a request, raises NetworkError.
			if( m_Sock != null )
				m_Sock.Close();
		}
		
		/// <summary>
		/// Builds a fresh socket and connects it to m_ConnectIP and m_ConnectPort, which must be
		/// set beforehand.
		/// </summary>
		private bool Connect( int id = 0 )
		{
			CreateSocket( id );
			
			return m_Sock.Connect( m_ConnectIP, m_ConnectPort );
		}
		
		/// <summary>
		/// The casts require the client to be an AsyncSocketClass, and the handlers are attached
		/// before Connect so no event is missed.
		/// </summary>
		private void CreateSocket( int id )
		{
			// Socket 구동
			m_Sock = new AsyncSocket.AsyncSocketClient( id );
			((AsyncSocket.AsyncSocketClass)m_Sock).OnConnet += new AsyncSocket.AsyncSocketConnectEventHandler(OnConnet);
			((AsyncSocket.AsyncSocketClass)m_Sock).OnClose += new AsyncSocket.AsyncSocketCloseEventHandler(OnClose);
			((AsyncSocket.AsyncSocketClass)m_Sock).OnSend += new AsyncSocket.AsyncSocketSendEventHandler(OnSend);
			((AsyncSocket.AsyncSocketClass)m_Sock).OnReceive += new AsyncSocket.AsyncSocketReceiveEventHandler(OnReceive);
			((AsyncSocket.AsyncSocketClass)m_Sock).OnError += new AsyncSocket.AsyncSocketErrorEventHandler(OnError);
		}
		
		/// <summary>
		/// m_Sock is cleared and the handlers detached before Close, so closing the old socket
		/// cannot change this manager's state; the removed delegates compare equal to the added
		/// ones because they wrap the same method and target.
		/// </summary>
		private void ReleaseSocket()
		{
			AsyncSocket.AsyncSocketInterface oldSock = m_Sock;
			m_Sock = null;
			((AsyncSocket.AsyncSocketClass)oldSock).OnConnet -= new AsyncSocket.AsyncSocketConnectEventHandler(OnConnet);
			((AsyncSocket.AsyncSocketClass)oldSock).OnClose -= new AsyncSocket.AsyncSocketCloseEventHandler(OnClose);
			((AsyncSocket.AsyncSocketClass)oldSock).OnSend -= new AsyncSocket.AsyncSocketSendEventHandler(OnSend);
			((AsyncSocket.AsyncSocketClass)oldSock).OnReceive -= new AsyncSocket.AsyncSocketReceiveEventHandler(OnReceive);
			((AsyncSocket.AsyncSocketClass)oldSock).OnError -= new AsyncSocket.AsyncSocketErrorEventHandler(OnError);
			oldSock.Close();
		}
		
		/// <summary>
		/// Returns false whenever OnClose or OnError has dropped m_Sock; otherwise it returns the
		/// socket's own report.
		/// </summary>
		public bool IsConnect()
		{
			if (m_Sock == null) return false;
			
			return m_Sock.IsConnected( );
		}
		
		/// <summary>
		/// Closes the socket and polls every 0.1 s until OnClose or OnError clears m_Sock, then
		/// fires the receive callback; the flag prevents a second poll from starting.
		/// </summary>
		void ProcChangeServer()
		{
			if( !m_isCheckChannelDisconnect )
			{
				m_isCheckChannelDisconnect = true;
				
				m_Sock.Close();
				InvokeRepeating("CheckChannelDisconnect",0.1f, 0.1f);
				
			}
		}
		
		void CheckChannelDisconnect()
		{
			if( m_Sock == null )
			{
				CancelInvoke("CheckChannelDisconnect");
				// Called without a null check, so m_ReceiveDoneDele must be set before
				// ProcChangeServer runs.
				m_ReceiveDoneDele();
			}
		}
		
		void StartConnect()
		{
			// Cancels any pending ProcConnect invoke so the connect is not repeated, then connects
			// to the stored address.
			CancelInvoke( "ProcConnect" );
			
			if( false == Connect( ) )
			{
				if(m_Sock!=null)
					m_Sock.Close();
			}
		}
		
		/// <summary>
		/// Signature of both the done and error callbacks; they take no arguments, so results are
		/// read from m_ResultCommand and m_nResult.
		/// </summary>
		public delegate void DoneDele();
		
		#region encD functions
		
		/// <summary>
		/// Advances the key after each send so consecutive packets start their mask at consecutive
		/// table offsets; at the table size the key wraps to 1, not 0.
		/// </summary>
		public void EncodePacket( byte[] packet, int length)
		{	
			m_bPwKey++;
			
			if( m_bPwKey >= net_getCRC8TableSize() )
			{
				m_bPwKey = (byte)1;		
			}	
		}
		
		/// <summary>
		/// Computes the checksum stored in the packet's last byte. It starts from 183, XORs in the
		/// low byte of cmd XOR size, then XORs every byte from the end of the header up to len.
		/// Example: size 9 and cmd 3 give 9^3=10 and 183^10=189, then bytes 7 and 8 are XORed in.
		/// Byte len-1 is included, so what it holds before SendFinish writes the sum affects the
		/// result.
		/// </summary>
		public static byte GetKeyByte( byte[] data, int len)
		{	
			int offset = 0;
			byte cs = 183;	
			DorreniaPacket.PK_T_HEAD header;
			
			header.m_size = BitConverter.ToUInt16( data, offset );
			offset += 2;
			header.m_cmd = BitConverter.ToUInt16( data, offset );
			offset += 2;
			header.m_SessionID = BitConverter.ToUInt16( data, offset );
			offset += 2;
			header.m_comm = data[offset];
			offset += 1;
			
			cs ^= (byte)(header.m_cmd ^ header.m_size);
			
			// A length of zero or less skips the body and returns the header-only value.
			if( len <= 0)
			{
				return cs;
			}					
			
			for ( int i = PacketHeaderSize; i < len; i++ )
			{
				cs ^= data[i];
			}
				
			return cs;
		}
		
		/// <summary>
		/// 256-entry mask table; its length bounds the key in EncodePacket and the index in PW.
		/// </summary>
		private static byte[] s_CRC8Table = new byte[256];
		
		/// <summary>
		/// Masks the body in place and leaves the 7-byte header readable. Each byte is XORed with
		/// the table entry at pwkey and onward, wrapping to 0. Example: key 254 masks bytes 7, 8
		/// and 9 with entries 254, 255 and 0. The returned array is data itself.
		/// </summary>
		public byte[] PW( int pwkey, byte[] data, int len)
		{
			int n = pwkey;
			for ( int i = PacketHeaderSize; i < len; i++)
			{
				data[i] = (byte)(data[i] ^ net_getCRC8Table(n));

				n++;
				if( n >= net_getCRC8TableSize() )
				{
					n = 0;
				}
			}
				
			return data;
		}
		
		private byte net_getCRC8Table( int index  )
		{
			return s_CRC8Table[index];
		}
		
		private int net_getCRC8TableSize( )
		{
			return s_CRC8Table.Length;
		}
		

		/// <summary>
		/// Set by the first Awake; later instances leave it unchanged.
		/// </summary>
		public static NetworkManager instance = null;
		
		
		/// <summary>
		/// Finalizes and sends a packet. The checksum is computed on the unmasked bytes and stored
		/// in the last byte. The body, including that byte, is then masked with the current key,
		/// and only afterwards is the key advanced for the next packet. Returns false with no
		/// socket, before the packet is touched.
		/// </summary>
		private bool SendFinish( byte[] bPacket )
		{
			if(m_Sock == null)
			{
				return false;
			}
			
			int packetLength = DorreniaPacket.GetLengthFromHeader( bPacket );
			
			byte[] pBuf;
			
			byte cs = GetKeyByte( bPacket, packetLength );		
			
			bPacket[packetLength-1] = cs;
			
			pBuf = PW( m_bPwKey, bPacket, packetLength );
			
			System.Array.Copy( pBuf, 0, bPacket, 0, packetLength );
						
			EncodePacket( bPacket, packetLength );
			
			return m_Sock.Send( bPacket );
		}

		#endregion
		
		/// <summary>
		/// Builds the byte form of m_CurrentCommand and sends it. On success the step becomes
		/// CheckTimeOut and m_isSetTime restarts the timeout. On failure the step becomes
		/// NetworkError, or ErrorDone when it was RetrySend. Example: a failed send from KeepSend
		/// yields NetworkError.
		/// </summary>
		void SendPacket()
		{
			bool result = false;
			byte[] bPacket = null;
			
			switch( m_CurrentCommand )
			{				
			case DorreniaPacket.CS_Packet.PCS_PING:
				{
					DorreniaPacket.CSCommand packet = new DorreniaPacket.CSCommand( (ushort)m_CurrentCommand );
					bPacket = packet.Packet;
                    
					result = SendFinish( bPacket );
					// Pings skip the step and timeout updates below, so a ping neither restarts
					// the timeout nor reports a failed send.
					return;
				}
				
			case DorreniaPacket.CS_Packet.PCS_CH_USER_LOGIN:
				{
					DorreniaPacket.CSChLogin packet = new DorreniaPacket.CSChLogin( (ushort)m_CurrentCommand );
					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_CH_SERVER_LIST:
			case DorreniaPacket.CS_Packet.PCS_ROOM_CREATE:
			case DorreniaPacket.CS_Packet.PCS_ROOM_OUT:
			case DorreniaPacket.CS_Packet.PCS_WAR_START:
			case DorreniaPacket.CS_Packet.PCS_LOADING_END:
			case DorreniaPacket.CS_Packet.PCS_SHOP_ITEM:
			case DorreniaPacket.CS_Packet.PCS_INV_ITEM:
			case DorreniaPacket.CS_Packet.PCS_ITEM_SLOT_LIST:
			case DorreniaPacket.CS_Packet.PCS_CLIENT_DISCONNECT:
				{
					DorreniaPacket.CSCommand packet = new DorreniaPacket.CSCommand( (ushort)m_CurrentCommand );
					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_DIRECT_LOGIN:
				{
					DorreniaPacket.CSGameLogin packet = new DorreniaPacket.CSGameLogin( (ushort)m_CurrentCommand );
					
					// A successful send overwrites this with CheckTimeOut; a failed one from here
					// becomes NetworkError, never ErrorDone.
					m_CurrentStep = NetworkStep.KeepSend;
					
					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_FREE_FLIGHT:
				{
					DorreniaPacket.CSFlightExperience packet = new DorreniaPacket.CSFlightExperience( (ushort)m_CurrentCommand );

					m_CurrentStep = NetworkStep.KeepSend;
					
					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_NICKNAME_UPDATE:
				{
					DorreniaPacket.CSCreateNickname packet = new DorreniaPacket.CSCreateNickname( (ushort)m_CurrentCommand);
						
					bPacket = packet.Packet;
				}
                break;

			case DorreniaPacket.CS_Packet.PCS_ROOM_IN:
				{
					DorreniaPacket.CSRoomIn packet = new DorreniaPacket.CSRoomIn( (ushort)m_CurrentCommand);
						
					bPacket = packet.Packet;
				}
				break;

            // 장착되어 있던 아이템이.. 디폴트 드론이 장착되면
			case DorreniaPacket.CS_Packet.PCS_DRON_CHARTERS:
				{
					DorreniaPacket.CSChangeDrone packet = new DorreniaPacket.CSChangeDrone( (ushort)m_CurrentCommand);
						
					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_TEAM_CHANGE:
				{
					DorreniaPacket.CSChangeTeam packet = new DorreniaPacket.CSChangeTeam( (ushort)m_CurrentCommand);
						
					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_ROOM_GAME_MODE:
				{
					DorreniaPacket.CSGameMode packet = new DorreniaPacket.CSGameMode( (ushort)m_CurrentCommand);
						
					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_WAR_READY:
				{
					DorreniaPacket.CSBattleReady packet = new DorreniaPacket.CSBattleReady( (ushort)m_CurrentCommand );
						
					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_WAR_ATTACK:
				{
					DorreniaPacket.CSUnderAttack packet = new DorreniaPacket.CSUnderAttack( (ushort)m_CurrentCommand );
						
					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_SALE_DRON_POINT:
				{
					DorreniaPacket.CSBuyGold packet = new DorreniaPacket.CSBuyGold( (ushort)m_CurrentCommand );

					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_ITEM_BUY_NEW:
				{
					DorreniaPacket.CSBuyItemNew packet = new DorreniaPacket.CSBuyItemNew( (ushort)m_CurrentCommand );
						
					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_ITEM_DEL:
				{
					DorreniaPacket.CSDeleteItem packet = new DorreniaPacket.CSDeleteItem( (ushort)m_CurrentCommand );
						
					bPacket = packet.Packet;
				}
				break;

            // 아이템 장착.
			case DorreniaPacket.CS_Packet.PCS_ITEM_SLOT_IN:
				{
					DorreniaPacket.CSItemQuickSlotIn packet = new DorreniaPacket.CSItemQuickSlotIn( (ushort)m_CurrentCommand );
						
					bPacket = packet.Packet;
				}
				break;
				
			case DorreniaPacket.CS_Packet.PCS_ITEM_SLOT_OUT:
				{
					DorreniaPacket.CSItemQuickSlotOut packet = new DorreniaPacket.CSItemQuickSlotOut( (ushort)m_CurrentCommand );
						
					bPacket = packet.Packet;
				}
				break;
			case DorreniaPacket.CS_Packet.PCS_WAR_HP:
				{
					DorreniaPacket.CSItemHeal packet = new DorreniaPacket.CSItemHeal( (ushort)m_CurrentCommand );
						
					bPacket = packet.Packet;
				}
				break;
			case DorreniaPacket.CS_Packet.PCS_WAR_TIME_HP:
				{
					DorreniaPacket.CSBattleTimeHp packet = new DorreniaPacket.CSBattleTimeHp( (ushort)m_CurrentCommand );
						
					bPacket = packet.Packet;
				}
				break;
			}
			
			result = SendFinish( bPacket );
			
			if( result )
			{
				m_isSetTime = true;
				m_CurrentStep = NetworkStep.CheckTimeOut;
			}
			else
			{
				m_CurrentStep = (m_CurrentStep == NetworkStep.RetrySend) ? NetworkStep.ErrorDone : NetworkStep.NetworkError;
			}
		}
		
		public void StartReadVersion()
		{
			// Runs the version check as a coroutine on this object; IsReadVersion is set only
			// after a successful download.
			StartCoroutine(WWWReadVersion());
		}
		
		IEnumerator WWWReadVersion()
		{ 
		    // Requests the version document, then waits one frame at a time until it finishes. On
		    // an error the flags stay unchanged, and the request is disposed either way.
		    WWW wVer = new WWW("http://203.0.113.10/Lorvovan/version.php");

			while(wVer.isDone == false) {
		        yield return 0;
			} 
			
			if(wVer != null && wVer.error == null)
			{
				ResultVersionJson(wVer.text);
				GlobalInstance.Instance.IsReadVersion = true;
			}
	
			wVer.Dispose();
		}
	}
}
