/*
 * Defines the wire protocol between this client and its channel and game servers: constants,
 * command codes, result codes, a packed 7-byte header, parsers for incoming packets and builders
 * for outgoing ones. Each static parser takes a whole received packet, starts reading just past
 * the header, and writes what it finds into shared singletons: NetworkManager.instance.m_nResult
 * for result codes, GlobalBattle.instance for room and team lists, GlobalInstance.Instance.m_Login
 * for account data, and SecurityPlayerPrefs.Instance for items and slots. The nested CS classes
 * build a request in their constructor from a PK_T_HEAD plus values taken from
 * NetworkManager.instance's m_bParameter, m_unParameter and m_ushortParameter arrays, so callers
 * must fill those arrays before constructing one. Multi-byte numbers are read and written with
 * BitConverter in the host's byte order. Nicknames travel as UTF-16 with a two-byte terminator,
 * while login strings and channel fields use a code page chosen by number.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Text;


using LanneBex.Global;
using LanneBex.Security;

namespace Network
{
	/// <summary>
	/// Holds only constants, nested types, static parsers and nested builder classes; it keeps no
	/// instance state, so nothing needs to be created or initialised before its members are used.
	/// </summary>
	public class DorreniaPacket
	{
		/// <summary>
		/// Sent as the first string of the channel login request. CSChLogin encodes it with the
		/// code page and ends it with a single zero byte.
		/// </summary>
		public const string m_sGameName = "PATRON";
		
		/// <summary>packet version</summary>
		public const Byte PACKET_VERSION					= 1;	// 패킷버전, 패킷 system 변경시  새로한다.

		/// <summary>
		/// Equals the packed size of PK_T_HEAD (2 + 2 + 2 + 1 = 7 bytes), and every parser in this
		/// class starts reading its body at this offset. If a header field is added or resized,
		/// this value and every parser offset move together.
		/// </summary>
		public const short HeaderLength                     = 7;
        /// <summary>
        /// Byte offset of m_cmd inside the header, the same position GetCommandFromHeader reads
        /// with its literal 2.
        /// </summary>
        public const short HeaderCommand                    = 2;

        public const short EMAILL_LENGTH					= 63;
        public const short PASSWORD_LENGTH					= 63;
        public const short GAME_ID_LENGTH					= 40;

		public const short MAX_NICK_NAME					= 14;
		public const short SERIAL_NUMBER_LENGTH				= 16;
        public const int MAX_PACKET_SIZE            = 52224; //51 * 1024

 		public const int SLOT_COUNT							= 4;

 		public const short MAX_RANKLIST						= 50;
		public const short MAX_EVENT_STRLEN					= 20;	// 이벤트 용어 길이
		public const short MAX_INFOMATION_TXT				= 255;	// 인포메이션 길이
		public const short MAX_INFOMATION_URL_TXT			= 255;	// 인포메이션 URL 텍스트 길이
		public const short MAX_INFOMATION_URL				= 255;	// 인포메이션 URL 길이
		
		public const short CHANNEL_MIN						= 2;		// 채널 최소 값
		public const short CHANNEL_MAX						= 50;		// 채널 최대 값
		/// <summary>
		/// Derived from the two bounds above: 50 - 2 = 48 channels.
		/// </summary>
		public const short MAX_CHANNEL_LIST					= CHANNEL_MAX - CHANNEL_MIN;		// 채널 갯수
		/// <summary>
		/// ChannelList treats each channel's IP as a fixed field of exactly this many bytes and
		/// decodes only its first 19.
		/// </summary>
		public const short MAX_IP_LEN						= 20;
		/// <summary>
		/// ChannelList treats each channel name as a fixed field of this many bytes and decodes
		/// only its first 62, so the last byte of the field is never read.
		/// </summary>
		public const short MAX_CHANNEL_NAME					= 63;
		public const short MAX_USER_LEVEL					= 20;	// 유저 최대 레벨값

		public const short deDIS_CONNECT_TICK               = 3000;// ms
		public const short deDIS_CONNECT_MAG                = 2500;// ms
		
		public const sbyte ACK_ERROR						= -1;	// 에러 코드
		
		
		
		public const int ATT_DEFAULT						= 50;	// 총알 기본값
		public const int ATT_ATTACK							= 100;	// 총알 공격력
		public const int ATT_DEFENSE						= 25;	// 총알 방어
		
		public const int DEF_DEFAULT						= 25;	// 방어막 기본값
		public const int DEF_RHINO							= 50;	// 방어막 코뿔소
		public const int DEF_WOOLF							= 100;	// 방어막 늑대

		public const int ENERGY_DEFAULT						= 500;	// 전투력 기본값
		public const int ENERGY_ATTACK						= 250;	// 전투력 총알
		public const int ENERGY_DEFENSE						= 1000;	// 전투력 방어
		
		/// <summary>
		/// Server-to-client command codes. Members without an explicit value count up by one from
		/// PSC_CH_DO_LOGIN = 10, so PSC_CH_USER_LOGIN is 12 and PSC_DIRECT_LOGIN is 16. Inserting
		/// or reordering a member shifts every code after it and breaks agreement with the server.
		/// </summary>
		public enum SC_Packet
		{
			PSC_NOT = 0,
			
			PSC_CH_DO_LOGIN = 10,						// 채널 로그인
			PSC_CH_SERVER_CHECK,
			PSC_CH_USER_LOGIN,							// 채널 유저 로그인
			PSC_CH_SERVER_LIST,							// 채널 서버 리스트
			PSC_CH_SERVER_USER,							// 채널 서버 유저 
			
			PSC_DO_DIRECT_LOGIN,						// 게임 서버로 다이렉트 로그인 시도
			PSC_DIRECT_LOGIN,							// 게임 서버로 다이렉트 로그인 성공 실패
			
			PSC_OVERLAP_CONNECT,						// 접속 중복

			PSC_CUT_USER,								// 유저 이용 제한 관련
			PSC_INFOMATION_TEXT,						// 인포메이션 정보
			PSC_DO_CREATE_NICKNAME,						// 최초 로그인 후 생성
			PSC_NICKNAME_UPDATE,						// 닉네임변경
			PSC_DRON_CHARTERS,							// 비행선 변경
			PSC_ROOM_CREATE,							// 방 만들기
			PSC_ROOM_IN,								// 입장 했어요
			PSC_ROOM_OUT,								// 퇴장 했어요
			PSC_ROOM_GAME_MODE,							// 게임모드 설정
			PSC_TEAM_CHANGE,							// 팀 변경
			PSC_MEMBER_IN,								// 인원 추가
			PSC_MEMBER_OUT,								// 인원 감소
			PSC_MEMBER_DRON,							// 인원 변경 비행선 변경
			PSC_WAR_READY,								// 레디
			PSC_WAR_START,								// 게임 시작
			PSC_OBS_USER,								// OBSERVER 관전
			PSC_LOADING_END,							// 게임 로딩 완료
			PSC_WAR_ATTACK,								// 공격 power 다른 유저 알려줌
			PSC_WAR_DEF,								// 방어력 power 다른 유저 알려줌
			PSC_WAR_HP,									// hp 정보
			PSC_WAR_TIME_HP,							// 시간 , hp 정보
			PSC_DRON_REVIVAL,							// 부활(사망자만 로딩 화면에 받는다, (시간 , hp 정보) , 출발하기 전이다.
			PSC_WAR_USER_DIE,							// 사망자가 생김
			PSC_WAR_TIME,								// 타임 정보
			PSC_WAR_END,								// 전투 끝
			PSC_USER_RANK,								// 순위 정보
			PSC_SHOP_ITEM,                              // 판매 리스트
			PSC_INV_ITEM,                               // 가방 안에 현제 들어 있는 리스트
			PSC_ITEM_BUY_NEW,                           // 아이탬 0번에 구매
			PSC_ITEM_DEL,                               // 아이템 쓰기 제한 구
			PSC_ITEM_SLOT_LIST,                         // 기본적으로 장착한 아이템
			PSC_ITEM_SLOT_IN,                           // 아이템 장착
			PSC_ITEM_SLOT_OUT,                          // 아이템 제거
			PSC_FREE_FLIGHT,							// 경험치 획들
			PSC_SALE_DRON_POINT,                        // Gold 상점 구입
			/// <summary>
			/// Explicit values restart numbering here, so adding members above this line cannot
			/// collide with these two.
			/// </summary>
			PSC_ROOM_KEY = 998,							// rmaster 방 키 변경
			PSC_MAX = 999,
		} //enum SC_Packet end
		
		/// <summary>
		/// Client-to-server command codes. Counting starts at 12, so these codes match the
		/// SC_Packet values only for the first two entries. After that they part ways:
		/// PCS_DIRECT_LOGIN is 14 while PSC_DIRECT_LOGIN is 16, so a request and its reply are not
		/// looked up by the same number.
		/// </summary>
		public enum CS_Packet
		{
			PCS_NOT                                 = 0,// 예약 값
			
			PCS_CH_USER_LOGIN                       = 12,		// 채널 유저 로그인
			PCS_CH_SERVER_LIST,								// 채널 서버리스트
		
			PCS_DIRECT_LOGIN,						// 게임 서버로 다이렉트 로그인 시도
			PCS_NICKNAME_UPDATE,					// 닉네임 변경 요청
			
			PCS_DRON_CHARTERS,						// 비행선 변경
			PCS_ROOM_CREATE,						// 방 만들기
			PCS_ROOM_IN,							// 방 입장하기
			PCS_ROOM_OUT,							// 방 나오기
			PCS_ROOM_GAME_MODE,						// 룸 게임 모드
			PCS_TEAM_CHANGE,						// 팀 변경
			PCS_WAR_READY,							// 레디 
			PCS_WAR_START,							// 게임시작
			PCS_OBS_USER,							// OBSERVER 관전
			PCS_LOADING_END,						// 게임 로딩 완료 후
			PCS_WAR_ATTACK,							// 총알 발사
			PCS_WAR_DEF,							// 방어막 발사
			PCS_WAR_HP,								// 접속 시 HPINFO 요청
			PCS_WAR_TIME_HP,						// 계속 요청 되는 (시간 , hp ) min : 10초, max : 30초
			PCS_DRON_REVIVAL,						// 부활 요청
			PCS_SHOP_ITEM,							// 상점에 판매 물건 리스트 받아오기
			PCS_INV_ITEM,							// 유저 에게 가지고 있는 리스트 받아오기
			PCS_ITEM_BUY_NEW,						// 아이탬 0번 구매
			PCS_ITEM_DEL,							// 아이템 쓰기 제한 구
			PCS_ITEM_SLOT_LIST,						// 기본적으로 장착한 아이템
			PCS_ITEM_SLOT_IN,						// 아이템 장착
			PCS_ITEM_SLOT_OUT,						// 아이템 제거
			PCS_FREE_FLIGHT,						// 경험치 획들
			PCS_SALE_DRON_POINT,					// gold 상점 구입
			
			/// <summary>
			/// Restarts numbering at 500, so PCS_CLIENT_DISCONNECT becomes 501 and lies below
			/// PCS_MAX = 502.
			/// </summary>
			PCS_PING								= 500,
			PCS_CLIENT_DISCONNECT,					// 서버에서 destroy 를 3 초후 클라이언트에서도 끊기로 약속
			
			PCS_MAX									= 502,
		}
		
		/// <summary>
		///  	TYPE_PCS_ROOM_GAME_MODE
		///		게임 모드
		/// </summary>
		public enum TYPE_GAME_MODE
		{
			TYPE_ROOM_GAME_MODE_ALL_DIE = 1,				// 올다이
			TYPE_ROOM_GAME_MODE_KILL,						// 킬퍼셋
		}
		
		/// <summary>
		/// Parsers compare the raw team byte against these values. BattleEnd and ChangeTeam send
		/// anything other than blue to the red side, while CreateRoom, MemberIn and RoomIn send
		/// anything other than red to the blue side, so a 0 (TYPE_TEAM_NOT) lands in different
		/// lists depending on the packet.
		/// </summary>
		public enum TYPE_TEAM
		{
			TYPE_TEAM_NOT = 0,
			TYPE_TEAM_RED = 1,								// 레드 팀
			TYPE_TEAM_BLUE = 2,								// 블루 팀
		}
		
		/// <summary>
		/// BattleReady picks one of the last four members from two facts: whether the ready byte is
		/// zero, and whether the user is the local login. For example, a nonzero byte for the local
		/// user yields TYPE_PCS_WAR_READY_ME, which is 4.
		/// </summary>
		public enum TYPE_PSC_WAR_READY
		{
			TYPE_PCS_WAR_READY_NO = 0,						// 레디 아님
			TYPE_PCS_WAR_READY_READY,   					// (시작) 레디 : 방장
			
			TYPE_PCS_WAR_READY_NO_ME,						// 레디아님은 나
			TYPE_PCS_WAR_READY_NO_MEMBER,					// 레디아님은 맴버
			
			TYPE_PCS_WAR_READY_ME,                          // (시작) 레디는 나
			TYPE_PCS_WAR_READY_MEMBER,                      // (시작) 레디는 맴버
		}
		
		public enum TYPE_PCS_WAR_HP
		{
			TYPE_PCS_WAR_HP_MY = 1,					// 자신의 hp 정보
			TYPE_PCS_WAR_HP_YOU,					// 타인의 hp정보
			TYPE_PCS_WAR_HP_ALL,					// 전체 user hp 정보 공유
		}
		
		public enum TYPE_BODY_MODE
		{
			TYPE_BODY_MODE_FLIGHT = 0,			// 전투기
			TYPE_BODY_MODE_DRIVE,				// 자동차
		}
		
		public enum TYPE_PSC_WAR_END
		{
			TYPE_PSC_WAR_END_NOT = 0,					// 아직 종료 아님
			TYPE_PSC_WAR_END_RED,						// 레드팀 승리
			TYPE_PSC_WAR_END_BLUE,						// 블루팀 승리
			TYPE_PSC_WAR_END_DRAW,						// 비김
		}
		
		public enum TYPE_PSC_BLOCK_USER
		{
			TYPE_PSC_CUT_USER_TEMPORARY	= 1,		// 일시 정지
			TYPE_PSC_CUT_USER_FOREVER,				// 완전 정지
		}
		
		/// <summary>
		/// SCChannelLogin stores this result in m_nResult and parses the account fields only when
		/// it equals TYPE_PSC_CH_USER_LOGIN_OK (1).
		/// </summary>
		public enum TYPE_PSC_CH_USER_LOGIN
		{
			TYPE_PSC_CH_USER_LOGIN_OK			= 1,	// 유저로그인 성공
			TYPE_PSC_CH_USER_LOGIN_ERROR,       		// 유저로그인 실패
			TYPE_PSC_CH_USER_LOGIN_ERR_GAMENAME,	// 게임URL이 다름.
			TYPE_PSC_CH_USER_LOGIN_FAIL_EMAIL,  		// Email 인증 실패
			TYPE_PSC_CH_USER_LOGIN_CONNECT,     		// 서버 연결 실패
			TYPE_PSC_CH_USER_LOGIN_SVR_VERSION, 		// 서버 Version 패킷
			TYPE_PSC_CH_USER_LOGIN_CLIENT_VERSION,  // Client Version 패킷
		}
		
		public enum TYPE_PSC_CH_DO_LOGIN
		{
			TYPE_PSC_CH_DO_LOGIN_OK				= 1,    // 로그인 성공
			TYPE_PSC_CH_DO_LOGIN_ERROR,									// 로그인 실패
			TYPE_PSC_CH_DO_LOGIN_SERVER_CHECK,   // 서버 유저 확인
			TYPE_PSC_CH_DO_LOGIN_OVER,                 // 로그인 유저 이상
		}
		
		public enum TYPE_PSC_TEAM_CHANGE
		{
			TYPE_PSC_TEAM_CHANGE_OK				= 1,		// 성공
			TYPE_PSC_TEAM_CHANGE_FAIL,							// 팀 변경 실패
			TYPE_PSC_TEAM_CHANGE_READY,					// 레디 상태 라서 팀체인지 못함.
			TYPE_PSC_TEAM_CHANGE_NOT_ROOM,			// Room 이 아님
			TYPE_PSC_TEAM_CHANGE_EQUAL,				// 원래 팀이랑 같음
			TYPE_PSC_TEAM_CHANGE_SPACE,				// 공간이 없음.
		}
		
		/// <summary>
		/// RoomOut stores this result byte in m_nResult without reading anything after it.
		/// </summary>
		public enum TYPE_PSC_ROOM_OUT
		{
			TYPE_PSC_ROOM_OUT_OK				= 1,		// 방 나가기 성공
			TYPE_PSC_ROOM_OUT_NOT_ROOM,					// 방 있지 않아요.... 방 안이 아닌디여?
		}
		
		/// <summary>
		/// RoomIn continues parsing only when the first body byte equals TYPE_PSC_ROOM_IN_OK; any
		/// other value is left in m_nResult for the caller to read.
		/// </summary>
		public enum TYPE_PSC_ROOM_IN
		{
			TYPE_PSC_ROOM_IN_OK				= 1,    // 룸 입장성공
			TYPE_PSC_ROOM_IN_FAIL,							// 룸 입장 실패
			TYPE_PSC_ROOM_IN_USER_COUNT,				// 룸 여석이 없음(인원 초과)
			TYPE_PSC_ROOM_IN_RUN,   						// 룸이 이미 진행중
			TYPE_PSC_ROOM_IN_KEY,								// 룸 입장 키 다름
			TYPE_PSC_ROOM_IN_ROOM,							// 룸 (이미 다른 방에 들어감)
   		}
		
		public enum TYPE_PSC_WAR_START
		{
			TYPE_PSC_WAR_START_OK				= 1,	// 게임 시작한다고
			TYPE_PSC_WAR_START_NOT_BOSS,				// 방장이 시작요청한것이 아님
			TYPE_PSC_WAR_START_NOT_READY,				// 준비안된 사람이 있음
			TYPE_PSC_WAR_START_NOT_RED,					// red 팀 인원수 안맞음
			TYPE_PSC_WAR_START_NOT_BLUE,				// blue 팀 인원수 안맞음
		}
        
		public enum TYPE_PSC_ROOM_GAME_MODE
		{
			TYPE_PSC_ROOM_GAME_MODE_OK				= 1,    // 게임모드 셋팅 성공
			TYPE_PSC_ROOM_GAME_MODE_FAIL,						// 게임모드 셋팅 실패
			TYPE_PSC_ROOM_GAME_MODE_NOT,						// 방장 아님
			TYPE_PSC_ROOM_GAME_MODE_ROOM,						// 없는 방
			TYPE_PSC_ROOM_GAME_MODE_BOSS,						// 방장
		}
		
		/// <summary>
		/// CreateRoom stops reading at any value other than TYPE_PSC_ROOM_CREATE_OK.
		/// </summary>
		public enum TYPE_PSC_ROOM_CREATE
		{
			TYPE_PSC_ROOM_CREATE_OK				= 1,    // 방 만들기 성공
			TYPE_PSC_ROOM_CREATE_FAIL,						// 방만들기 실패
		 	TYPE_PSC_ROOM_CREATE_IN,                        // 방만들기 이미 다른방에 속해 있음.
		}
		
		public enum TYPE_DRON_CHARTERS
		{
			TYPE_DRON_CHARTERS_NOT				= 0,    // 드론 타입이 없슴
			TYPE_DRON_CHARTERS_TIGER,      // 타이거
			TYPE_DRON_CHARTERS_RHINO,      // 코뿔소
			TYPE_DRON_CHARTERS_WOOLF,      // 늑대
		}
		
		/// <summary>
		/// Pack=1 removes padding, so Marshal.SizeOf reports 7 and StructureToByte emits size,
		/// command, session id and the trailing byte back to back. Every builder in this class sets
		/// m_size to the total packet length including these 7 bytes, and sets m_SessionID and
		/// m_comm to 0.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1 )]
		public struct PK_T_HEAD
		{
			public UInt16 m_size;
			public UInt16 m_cmd;
			public UInt16 m_SessionID;
			public Byte	  m_comm;
		};
		
        /// <summary>
        /// UpdateNickname reads the new nickname only when the result is TYPE_NICKNAME_UPDATE_OK
        /// (1); any other value just ends up in m_nResult.
        /// </summary>
        public enum TYPE_PSC_NICKNAME_UPDATE
        {
            TYPE_NICKNAME_UPDATE_OK      = 1,   		
            TYPE_NICKNAME_UPDATE_ERROR,

            TYPE_NICKNAME_UPDATE_IN_USE,					//이미 사용된 닉네임 
            TYPE_NICKNAME_UPDATE_CAN_NOT_USE,				// 사용할 수 없는 닉네임
            TYPE_NICKNAME_UPDATE_GM_1,						// gm
            TYPE_NICKNAME_UPDATE_GM_2,						// 운영자
            TYPE_NICKNAME_UPDATE_GM_3,
        }
		
		/// <summary>
		/// Packed to 8 bytes. CSGameLogin writes the same two values in the same order by hand
		/// rather than marshalling this struct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1 )]
		public struct MSG_PCS_DIRECT_LOGIN
		{
			public UInt32 m_UserIndex;
			public UInt32 m_UserKey;
		}
		
		/// <summary>
		/// Packed layout of a channel login reply. SCChannelLogin does not marshal into this
		/// struct; it reads its own longer field sequence one value at a time into
		/// GlobalInstance.Instance.m_Login.
		/// </summary>
		[Serializable]
		[StructLayout(LayoutKind.Sequential, Pack=1 )]
		public struct MSG_PSC_CH_USER_LOGIN
		{
			public byte    ret;                 // 로그인 성공여부
			
			public uint    userIndex;           // 유저번호
			public uint    userKey;
			
			public byte    dronType;
			public byte    invenLv;
			public byte    userLv;
			public ushort  userExp;
			public uint    score;
			public uint    battleCount;
			public uint    battleWin;
			public uint    battleLose;
			public uint    flightTime;
			public uint	   dronPoint; 			// 활주시 사용 됨.   0 <= dp <= 100000
			public uint	   gamePoint;			// 아이템 구입 시 사용됨. 0 <= gp <= 1000000
		}
		
        
		public enum TYPE_PSC_DIRECT_LOGIN
		{
			TYPE_PSC_DIRECT_LOGIN_OK			= 1,    
            TYPE_PSC_DIRECT_LOGIN_FAIL,         
            TYPE_PSC_DIRECT_LOGIN_CONNECT,    

       	}

		public enum TYPE_PSC_CHARGE_GOLD
		{
			TYPE_PSC_SALE_DRON_POINT_OK				= 1,    	// 아이템 구입 완료
			TYPE_PSC_SALE_DRON_POINT_FAIL,						// 아이템 구입 실패
			TYPE_PSC_SALE_DRON_POINT_CODE,						// 코드가 이상함
		}
		
		/// <summary>
		/// Holds managed strings, so it cannot be filled by copying raw bytes. ChannelList decodes
		/// each fixed-width field and assigns it here one by one.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1 )]
		public struct ST_CHANNEL
		{
			public string	IP;                              // IP Address
			public UInt16   port;                            // Port
			
			public int      serverNo;               // 서버 번호
			
			public int      userCount;              // 유저 수
			public string   name;		            // 채널 이름
		}

		public enum TYPE_PSC_ITEM_BUY_TIME
		{
			TYPE_PSC_ITEM_BUY_TIME_OK				= 1,		// 아이템 구입 완료
			TYPE_PSC_ITEM_BUY_TIME_FAIL,						// 아이템 구입 실패
			TYPE_PSC_ITEM_BUY_TIME_NOT,							// 구매 상품이 없음
			TYPE_PSC_ITEM_BUY_TIME_DRON_POINT,					// 가지고 있는 Gold 가 없음
			TYPE_PSC_ITEM_BUY_TIME_GAME_POINT,					// 얼라이언스 코인이 없음
			TYPE_PSC_ITEM_BUY_TIME_INDEX,						// INDEX 세팅이 잘못됨
			TYPE_PSC_ITEM_BUY_TIME_END,							// 세팅된 값이 없슴.
		}
		
		public enum TYPE_PSC_ITEM_SLOT_IN
		{
			TYPE_PSC_ITEM_SLOT_IN_OK				= 1,		// 슬롯 장착 완료
			TYPE_PSC_ITEM_SLOT_IN_FAIL,							// 슬롯 장착 실패
			TYPE_PSC_ITEM_SLOT_IN_SLOT,							// 슬롯 번호 오류
			TYPE_PSC_ITEM_SLOT_IN_ITEM_NUM,						// 아이템 번호 오류
		}
		
		public enum TYPE_PSC_ITEM_SLOT_OUT
		{
			TYPE_PSC_ITEM_SLOT_OUT_OK				= 1,		// 슬롯 장착해제 완료
			TYPE_PSC_ITEM_SLOT_OUT_FAIL,						// 슬롯 장착해제 실패
			TYPE_PSC_ITEM_SLOT_OUT_SLOT,						// 슬롯 번호 오류
			TYPE_PSC_ITEM_SLOT_IN_ITEM_NUM,						// 아이템 번호 오류
		}

		/// <summary>
		/// BuyItem reads the purchased item only when the result byte is 1, which is
		/// TYPE_PSC_ITEM_BUY_NEW_OK here.
		/// </summary>
		public enum TYPE_PSC_ITEM_BUY_NEW
		{
			TYPE_PSC_ITEM_BUY_NEW_OK				= 1,		// 아이템 구입 완료
			TYPE_PSC_ITEM_BUY_NEW_FAIL,							// 아이템 구입 실패
			TYPE_PSC_ITEM_BUY_NEW_NOT,							// 구매 상품이 없음
			TYPE_PSC_ITEM_BUY_NEW_DRON_POINT,					// 가지고 있는 dron point가 없음
		}
		
		public enum TYPE_PSC_ITEM_DEL
		{
			TYPE_PSC_ITEM_DEL_OK					= 1,		// 구입한 아이템 삭제 완료
			TYPE_PSC_ITEM_DEL_FAIL, 							// 구입한 아이템 삭제 실패
			TYPE_PSC_ITEM_DEL_TIME,								// 사용 가능한 시간이 남았기 때문에 삭제 불가능
			TYPE_PSC_ITEM_DEL_NOT,								// 기본 아이템 이므로 삭제 불가능
		}

		/// <summary>
		/// FlightExperience reads level, experience and points only for TYPE_PSC_FREE_FLIGHT_OK.
		/// </summary>
		public enum TYPE_PSC_FREE_FLIGHT
		{
			TYPE_PSC_FREE_FLIGHT_OK					= 1,		// 경험치 획들
			TYPE_PSC_FREE_FLIGHT_FAIL,							// 이유 부족
			TYPE_PSC_FREE_FLIGHT_OLD_TIME,						// 체크값이 오래 됨
			TYPE_PSC_FREE_FLIGHT_ROOM,							// 게임 도중임 할 수 없슴
		}

		/// <summary>
		/// Same field order MemberOut reads by hand: the leaving user, then the user who now leads
		/// the room.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1 )]
		public struct MSG_PSC_MEMBER_OUT
		{						
			public uint    		userIndex;
			
			public uint    		bossIndex;
		}
		
		/// <summary>
		/// Reads m_size from the first two bytes. The array needs at least 2 bytes or BitConverter
		/// throws.
		/// </summary>
		public static UInt16 GetLengthFromHeader(byte[] packet)
		{
			return BitConverter.ToUInt16(packet, 0);
		}
		
		/// <summary>
		/// Returns the encoded byte count of the text before the first NUL character, leaving out
		/// the terminator. For example, "AB\0xyz" under UTF-16 gives 4, and a string that starts
		/// with NUL gives 0. A null argument throws at Split.
		/// </summary>
		public static Int32 GetStringToByteLength(string sStr, System.Text.Encoding enc)
		{
			// Split always returns at least one element, so ustr[0] exists even when there is no
			// NUL in the string.
			string[] ustr = sStr.Split('\0');
			byte[] sReturn = enc.GetBytes(ustr[0]);
			return sReturn.Length;
		}
		
		/// <summary>
		/// Reads m_cmd at byte offset 2, which is HeaderCommand. The packet needs at least 4 bytes.
		/// </summary>
		public static UInt16 GetCommandFromHeader(byte[] packet)
		{
			return BitConverter.ToUInt16(packet, 2);
		}
		
		/// <summary>
		/// Marshals any struct with a fixed layout into a new array of exactly Marshal.SizeOf bytes
		/// by going through a temporary unmanaged block. For PK_T_HEAD this returns 7 bytes in
		/// field order.
		/// </summary>
		public static byte[] StructureToByte(object obj)  
		{                                                                                                    
			int dataSize = Marshal.SizeOf(obj);                       
			IntPtr allocIntPtr = Marshal.AllocHGlobal(dataSize);                                                                                                           
			Marshal.StructureToPtr(obj, allocIntPtr, false);                                           
			byte[] data = new byte[dataSize];                                    
			Marshal.Copy(allocIntPtr, data, 0, dataSize);                  
			Marshal.FreeHGlobal(allocIntPtr);
			
			return data;                                                    
		}  
		
		/// <summary>
		/// Converts raw bytes back into a struct of the given type through an unmanaged copy, and
		/// returns null unless the struct's marshalled size equals data.Length exactly. For
		/// example, 8 bytes convert into MSG_PSC_MEMBER_OUT, while 9 bytes for the same type give
		/// null.
		/// </summary>
		public static object ByteToStructure(byte[] data, Type type)    
		{                                                                                
			IntPtr buff= Marshal.AllocHGlobal(data.Length);  
			Marshal.Copy(data, 0, buff, data.Length);                               
			object pacRecv= Marshal.PtrToStructure(buff, type);                              
			Marshal.FreeHGlobal(buff);                                                
			if( Marshal.SizeOf(pacRecv) != data.Length )
			{
				return null;
			}
			
			return pacRecv;
		}

		// PSC_WAR_END
		public static void BattleEnd(Byte[] packet)
		{
			// Body layout: result byte, member count byte, then for each member a uint userIndex,
			// a UTF-16 nickname ended by a two-byte NUL, a team byte, a uint contribution, a
			// ushort kill count and a ranking byte. The first member record therefore starts at
			// offset 9.
			int offset = HeaderLength;

			NetworkManager.instance.m_nResult = packet[offset];					offset++;
			byte memberCount = packet[offset];									offset++;

			// Stops at the announced count, or earlier when fewer than 4 bytes remain for the next
			// userIndex.
			for (int i = 0; i < memberCount && offset + 4 <= packet.Length; i++)
			{
				uint userIndex = BitConverter.ToUInt32(packet, offset);			offset += 4;

				// Decodes everything left in the packet only to find the nickname's length.
				// GetStringToByteLength cuts at the first NUL character, and 2 is added for the
				// UTF-16 terminator. For example, a 3-character name is 6 bytes, so str_length
				// becomes 8.
				int str_length = packet.Length - offset;
				Byte[] nick_name = new Byte[str_length];
				Array.Copy(packet, offset, nick_name, 0, str_length);

				str_length = GetStringToByteLength(Encoding.Unicode.GetString(nick_name), Encoding.Unicode);
				str_length += 2;

				// The 8 covers the fixed fields after the name: team 1 + contribution 4 + kill
				// count 2 + ranking 1. A truncated record ends parsing, and players not yet
				// reached keep their earlier values.
				if (offset + str_length + 8 > packet.Length)
				{
					break;
				}

				nick_name = new Byte[str_length];
				// Copies one byte less than the name field. The last byte of the new array is
				// already zero, and TrimEnd then removes the terminator character.
				Array.Copy(packet, offset, nick_name, 0, str_length - 1);
				offset += str_length;

				string sNick = Encoding.Unicode.GetString(nick_name).TrimEnd('\0');

				// Any team byte other than blue is searched in the red list. A userIndex found in
				// neither list is read and skipped.
				byte team = packet[offset];										offset++;
				uint contribution = BitConverter.ToUInt32(packet, offset);		offset += 4;
				ushort killCount = BitConverter.ToUInt16(packet, offset);		offset += 2;
				byte ranking = packet[offset];									offset++;

				if (team == (byte)TYPE_TEAM.TYPE_TEAM_BLUE)
				{
					for (int j = 0; j < GlobalBattle.instance.m_BlueTeam.Count; j++)
					{
						if (userIndex == GlobalBattle.instance.m_BlueTeam[j].userIndex)
						{
							BattlePlayer player = GlobalBattle.instance.m_BlueTeam[j];
							player.contribution = contribution;
							player.killCount = killCount;
							player.ranking = ranking;
							GlobalBattle.instance.m_BlueTeam[j] = player;
							break;
						}
					}
				}
				else
				{
					for (int j = 0; j < GlobalBattle.instance.m_RedTeam.Count; j++)
					{
						if (userIndex == GlobalBattle.instance.m_RedTeam[j].userIndex)
						{
							BattlePlayer player = GlobalBattle.instance.m_RedTeam[j];
							player.contribution = contribution;
							player.killCount = killCount;
							player.ranking = ranking;
							GlobalBattle.instance.m_RedTeam[j] = player;
							break;
						}
					}
				}
			}

			// Sorts each team ascending by ranking only after all records are applied, so players
			// missing from the packet sort by their previous ranking. List.Sort is not stable, so
			// players with equal rankings may swap places.
			GlobalBattle.instance.m_RedTeam.Sort(
				delegate(BattlePlayer left, BattlePlayer right)
				{
					return left.ranking.CompareTo(right.ranking);
				}
			);
			GlobalBattle.instance.m_BlueTeam.Sort(
				delegate(BattlePlayer left, BattlePlayer right)
				{
					return left.ranking.CompareTo(right.ranking);
				}
			);
		}

		// PSC_LOADING_END
		public static void BattleLoadingEnd(Byte[] packet)
		{
			int offset = HeaderLength;

			// The body is a single byte, so the ready time ranges from 0 to 255.
			GlobalBattle.instance.battleReadyTime = packet[offset];
		}

		// PSC_WAR_READY
		public static void BattleReady(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body: uint userIndex followed by one ready byte, where zero means not ready.
			uint userIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;
			byte ready = packet[offset];										offset++;

			// m_nResult is set before the room lists are searched, so the caller sees a result
			// even when the user is in neither list.
			if (userIndex == GlobalInstance.Instance.m_Login.UserIndex)
			{
				NetworkManager.instance.m_nResult = ready == 0 ? (int)TYPE_PSC_WAR_READY.TYPE_PCS_WAR_READY_NO_ME : (int)TYPE_PSC_WAR_READY.TYPE_PCS_WAR_READY_ME;
			}
			else
			{
				NetworkManager.instance.m_nResult = ready == 0 ? (int)TYPE_PSC_WAR_READY.TYPE_PCS_WAR_READY_NO_MEMBER : (int)TYPE_PSC_WAR_READY.TYPE_PCS_WAR_READY_MEMBER;
			}

			// Red is searched first, and the method returns at the first match, so a userIndex
			// present in both lists only updates the red entry.
			for (int i = 0; i < GlobalBattle.instance.roomInfoRed.Count; i++)
			{
				if (userIndex == GlobalBattle.instance.roomInfoRed[i].userIndex)
				{
					GlobalBattle.instance.roomInfoRed[i].ready = ready;
					return;
				}
			}

			for (int i = 0; i < GlobalBattle.instance.roomInfoBlue.Count; i++)
			{
				if (userIndex == GlobalBattle.instance.roomInfoBlue[i].userIndex)
				{
					GlobalBattle.instance.roomInfoBlue[i].ready = ready;
					return;
				}
			}
		}

		// PSC_WAR_START
		public static void BattleStart(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body: result, group key, member count, then 16-byte records. Records start at offset
			// 10.
			byte result = packet[offset];										offset++;
			byte groupKey = packet[offset];										offset++;
			byte memberCount = packet[offset];									offset++;

			// Result and group key are stored without being checked, and the records below are
			// applied whatever the result says.
			NetworkManager.instance.m_nResult = result;
			GlobalBattle.instance.GroupKey = groupKey;

			bool found = false;
			// Each record is userIndex, attack, tp and defense, four uints in that order. Note
			// that tp comes before defense on the wire even though defense is assigned first
			// below. The loop stops when fewer than 16 bytes remain.
			for (int i = 0; i < memberCount && offset + 16 <= packet.Length; i++)
			{
				// Reset for every record, so a blue match in one record does not keep a later
				// record from looking in the red list.
				found = false;

				uint userIndex = BitConverter.ToUInt32(packet, offset);			offset += 4;
				uint attack = BitConverter.ToUInt32(packet, offset);			offset += 4;
				uint tp = BitConverter.ToUInt32(packet, offset);				offset += 4;
				uint defense = BitConverter.ToUInt32(packet, offset);			offset += 4;

				for (int j = 0; j < GlobalBattle.instance.roomInfoBlue.Count; j++)
				{
					if (userIndex == GlobalBattle.instance.roomInfoBlue[j].userIndex)
					{
						GlobalBattle.instance.roomInfoBlue[j].attack = attack;
						GlobalBattle.instance.roomInfoBlue[j].defense = defense;
						GlobalBattle.instance.roomInfoBlue[j].tp = tp;
						found = true;
						break;
					}
				}

				if (!found)
				{
					for (int j = 0; j < GlobalBattle.instance.roomInfoRed.Count; j++)
					{
						if (userIndex == GlobalBattle.instance.roomInfoRed[j].userIndex)
						{
							GlobalBattle.instance.roomInfoRed[j].attack = attack;
							GlobalBattle.instance.roomInfoRed[j].defense = defense;
							GlobalBattle.instance.roomInfoRed[j].tp = tp;
							break;
						}
					}
				}
			}
		}

		// PSC_WAR_TIME
		public static void BattleTime(Byte[] packet)
		{
			int offset = HeaderLength;

			// The body holds elapsed time, not remaining time. The stored value is
			// DefaultBattleTime minus elapsed, cast to ushort without a range check. For example,
			// with a default of 300 and 120 elapsed, m_BattleTime becomes 180.
			ushort elapsed = BitConverter.ToUInt16(packet, offset);
			GlobalBattle.instance.m_BattleTime = (ushort)(GlobalBattle.instance.DefaultBattleTime - elapsed);
			offset += 2;
		}

		// PSC_WAR_TIME_HP
		public static void BattleTimeHp(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body: the uint userIndex, then a uint damage that is subtracted from the current hp
			// rather than replacing it.
			uint userIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;
			uint damage = BitConverter.ToUInt32(packet, offset);

			// Blue is searched first and the method returns at once on a match, so the red list is
			// only scanned when the user is not on blue.
			for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; i++)
			{
				if (userIndex == GlobalBattle.instance.m_BlueTeam[i].userIndex)
				{
					GlobalBattle.instance.m_BlueTeam[i].hp -= damage;
					return;
				}
			}

			for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; i++)
			{
				if (userIndex == GlobalBattle.instance.m_RedTeam[i].userIndex)
				{
					GlobalBattle.instance.m_RedTeam[i].hp -= damage;
					break;
				}
			}
		}

		// PSC_WAR_USER_DIE
		public static void BattleUserDie(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body is a single uint userIndex.
			uint userIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;

			// The index is recorded before the team search, so it is added even when the user is
			// in neither team list.
			GlobalBattle.instance.m_DieUserIndex.Add(userIndex);

			bool found = false;
			// The player's hp is forced to 0 in whichever team list holds them, checking blue
			// before red.
			for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; i++)
			{
				if (userIndex == GlobalBattle.instance.m_BlueTeam[i].userIndex)
				{
					found = true;
					BattlePlayer player = GlobalBattle.instance.m_BlueTeam[i];
					player.hp = 0;
					GlobalBattle.instance.m_BlueTeam[i] = player;
					break;
				}
			}

			if (!found)
			{
				for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; i++)
				{
					if (userIndex == GlobalBattle.instance.m_RedTeam[i].userIndex)
					{
						BattlePlayer player = GlobalBattle.instance.m_RedTeam[i];
						player.hp = 0;
						GlobalBattle.instance.m_RedTeam[i] = player;
						break;
					}
				}
			}
		}

		// PSC_CUT_USER
		public static void BlockUser(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body: result byte, uint userIndex, then text running to the end of the packet. Only
			// the result is kept, in m_nResult.
			byte result = packet[offset];										offset++;
			NetworkManager.instance.m_nResult = result;

			uint userIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;

			int str_length = packet.Length - offset;
			Byte[] message = new Byte[str_length];
			Array.Copy(packet, offset, message, 0, str_length - 1);
			offset += str_length;

			string sMessage = Encoding.Unicode.GetString(message);
		}

		// PSC_SALE_DRON_POINT
		public static void BuyGold(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body: result, then only when the result is 1, a code byte and a uint with the new
			// point total.
			byte result = packet[offset];										offset++;
			NetworkManager.instance.m_nResult = result;

			if (result != 1)
			{
				return;
			}

			byte code = packet[offset];											offset++;
			uint dronPoint = BitConverter.ToUInt32(packet, offset);				offset += 4;

			// The received total replaces DP rather than being added to it.
			GlobalInstance.Instance.m_Login.DP = dronPoint;
		}

		// PSC_ITEM_BUY_NEW
		public static void BuyItem(Byte[] packet)
		{
			int offset = HeaderLength;

			// On result 1 the body continues with uint itemDBNum, uint productNum, uint DP, ushort
			// itemNum and a cashType byte, so a success packet is at least 23 bytes.
			byte result = packet[offset];										offset++;
			NetworkManager.instance.m_nResult = result;

			if (result == 1)
			{
				// Only itemDBNum and itemNum go into the new record; productNum and cashType are
				// read to keep the offset in step.
				SecurityPlayerPrefs.PlayerPrefsBuyItem item = new SecurityPlayerPrefs.PlayerPrefsBuyItem();

				item.itemDBNum.Value = BitConverter.ToUInt32(packet, offset);	offset += 4;
				uint productNum = BitConverter.ToUInt32(packet, offset);		offset += 4;
				uint dronPoint = BitConverter.ToUInt32(packet, offset);			offset += 4;
				item.itemNum.Value = BitConverter.ToUInt16(packet, offset);		offset += 2;
				byte cashType = packet[offset];									offset++;

				// DP is replaced by the server's total, and the item is handed to
				// GlobalInstance.AddBuyItem.
				GlobalInstance.Instance.m_Login.DP = dronPoint;
				GlobalInstance.Instance.AddBuyItem(item);
			}
		}

		// PSC_DRON_CHARTERS
		public static void ChangeMyDrone(Byte[] packet)
		{
			int offset = HeaderLength;

			// The single body byte is the local player's new drone type. No userIndex is sent, so
			// the match uses m_Login.UserIndex.
			byte droneType = packet[offset];									offset++;

			// m_Login.DroneType changes only when the local player is found in one of the room
			// lists; outside a room this packet changes nothing.
			bool found = false;
			for (int i = 0; i < GlobalBattle.instance.roomInfoBlue.Count; i++)
			{
				if (GlobalBattle.instance.roomInfoBlue[i].userIndex == GlobalInstance.Instance.m_Login.UserIndex)
				{
					found = true;
					GlobalBattle.instance.roomInfoBlue[i].droneType = droneType;
					GlobalInstance.Instance.m_Login.DroneType = droneType;
					break;
				}
			}

			if (!found)
			{
				for (int i = 0; i < GlobalBattle.instance.roomInfoRed.Count; i++)
				{
					if (GlobalBattle.instance.roomInfoRed[i].userIndex == GlobalInstance.Instance.m_Login.UserIndex)
					{
						GlobalBattle.instance.roomInfoRed[i].droneType = droneType;
						GlobalInstance.Instance.m_Login.DroneType = droneType;
						break;
					}
				}
			}
		}

		// PSC_MEMBER_DRON
		public static void ChangeMemberDrone(Byte[] packet)
		{
			Debug.Log("1.ChangeDrone : " + packet.Length);

			int offset = HeaderLength;

			// Body: uint userIndex and the new drone type byte for any room member. Unlike
			// ChangeMyDrone, m_Login is left alone here.
			uint userIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;
			byte droneType = packet[offset];									offset++;

			Debug.Log("5.ChangeDrone user : " + userIndex + " / drone : " + droneType);

			bool found = false;
			for (int i = 0; i < GlobalBattle.instance.roomInfoBlue.Count; i++)
			{
				if (GlobalBattle.instance.roomInfoBlue[i].userIndex == userIndex)
				{
					found = true;
					GlobalBattle.instance.roomInfoBlue[i].droneType = droneType;
					break;
				}
			}

			if (!found)
			{
				for (int i = 0; i < GlobalBattle.instance.roomInfoRed.Count; i++)
				{
					if (GlobalBattle.instance.roomInfoRed[i].userIndex == userIndex)
					{
						GlobalBattle.instance.roomInfoRed[i].droneType = droneType;
						break;
					}
				}
			}
		}

		// PSC_TEAM_CHANGE
		public static void ChangeTeam(Byte[] packet)
		{
			int offset = HeaderLength;

			// The result byte goes straight into m_nResult; only TYPE_PSC_TEAM_CHANGE_OK
			// continues.
			NetworkManager.instance.m_nResult = packet[offset];					offset++;

			if (NetworkManager.instance.m_nResult != (int)TYPE_PSC_TEAM_CHANGE.TYPE_PSC_TEAM_CHANGE_OK)
			{
				return;
			}

			// After the result come a uint userIndex, the new team byte and the new place number,
			// so the packet is 14 bytes.
			uint userIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;
			byte team = packet[offset];											offset++;
			byte placeNum = packet[offset];										offset++;

			Debug.Log("2.team : " + (TYPE_TEAM)team + ",   place : " + placeNum);

			BattlePlayer player = new BattlePlayer();
			// The player is moved out of the opposite list: a switch to blue searches red, and any
			// other team searches blue and adds to red.
			if (team == (byte)TYPE_TEAM.TYPE_TEAM_BLUE)
			{
				for (int i = 0; i < GlobalBattle.instance.roomInfoRed.Count; i++)
				{
					if (userIndex == GlobalBattle.instance.roomInfoRed[i].userIndex)
					{
						player = (BattlePlayer)GlobalBattle.instance.roomInfoRed[i].Clone();
						player.team = team;
						player.placeNum = placeNum;
						GlobalBattle.instance.roomInfoRed.RemoveAt(i);
						break;
					}
				}

				GlobalBattle.instance.roomInfoBlue.Add(player);
			}
			else
			{
				for (int i = 0; i < GlobalBattle.instance.roomInfoBlue.Count; i++)
				{
					if (userIndex == GlobalBattle.instance.roomInfoBlue[i].userIndex)
					{
						player = (BattlePlayer)GlobalBattle.instance.roomInfoBlue[i].Clone();
						player.team = team;
						player.placeNum = placeNum;
						GlobalBattle.instance.roomInfoBlue.RemoveAt(i);
						break;
					}
				}

				GlobalBattle.instance.roomInfoRed.Add(player);
			}

			// Records the team from this packet as the current team.
			GlobalBattle.instance.OnLineTeam = team;
		}

		// PSC_CH_SERVER_LIST
		public static void ChannelList(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body: channel count byte, so at most 255 channels, followed by fixed 93-byte
			// records: IP 20, port 2, serverNo 4, userCount 4, name 63.
			byte channelCount = packet[offset];									offset++;

			Encoding enc = System.Text.Encoding.GetEncoding(51949);

			// The previous list is cleared so a refresh replaces the old entries rather than
			// appending to them.
			if (NetworkManager.instance.m_ChannelList.Count > 0)
			{
				NetworkManager.instance.m_ChannelList.Clear();
			}

			// The guard asks for 92 bytes, not 93, because the last byte of the name field is
			// never copied. For example, with one channel starting at offset 8, the packet must be
			// at least 100 bytes long.
			for (int i = 0; i < channelCount && offset + MAX_IP_LEN + 10 + MAX_CHANNEL_NAME - 1 <= packet.Length; i++)
			{
				ST_CHANNEL channel = new ST_CHANNEL();

				Byte[] ip = new Byte[MAX_IP_LEN];
				// Copies 19 of the 20 IP bytes, so the buffer always ends in zero. TrimEnd then
				// strips the zero padding after the text.
				Array.Copy(packet, offset, ip, 0, MAX_IP_LEN - 1);
				channel.IP = enc.GetString(ip).TrimEnd('\0');
				offset += MAX_IP_LEN;

				channel.port = BitConverter.ToUInt16(packet, offset);			offset += 2;
				channel.serverNo = BitConverter.ToInt32(packet, offset);		offset += 4;
				channel.userCount = BitConverter.ToInt32(packet, offset);		offset += 4;

				Byte[] name = new Byte[MAX_CHANNEL_NAME];
				Array.Copy(packet, offset, name, 0, MAX_CHANNEL_NAME - 1);
				channel.name = enc.GetString(name).TrimEnd('\0');
				offset += MAX_CHANNEL_NAME;

				NetworkManager.instance.m_ChannelList.Add(channel);
			}
		}

		// PSC_ROOM_CREATE
		public static void CreateRoom(Byte[] packet)
		{
			int offset = HeaderLength;

			// On any result other than OK the method returns before writing m_nResult. m_nResult
			// is set only at the end of the success path, after the room state is filled in.
			TYPE_PSC_ROOM_CREATE result = (TYPE_PSC_ROOM_CREATE)packet[offset];	offset++;

			if (result != TYPE_PSC_ROOM_CREATE.TYPE_PSC_ROOM_CREATE_OK)
			{
				return;
			}

			BattlePlayer player = new BattlePlayer();

			// Success body: uint roomKey, team, place number, game mode and game type bytes.
			uint roomKey = BitConverter.ToUInt32(packet, offset);				offset += 4;
			player.team = packet[offset];										offset++;
			player.placeNum = packet[offset];									offset++;
			byte gameMode = packet[offset];										offset++;
			byte gameType = packet[offset];										offset++;

			// The creator's own entry is built from the stored login data, since the reply does
			// not repeat it.
			player.nickName = GlobalInstance.Instance.m_Login.NickName;
			player.userIndex = GlobalInstance.Instance.m_Login.UserIndex;
			player.level = GlobalInstance.Instance.m_Login.UserLv;
			player.score = GlobalInstance.Instance.m_Login.Score;
			player.droneType = GlobalInstance.Instance.m_Login.DroneType;

			GlobalBattle.instance.m_Room.roomKey = roomKey;
			// The creator is recorded as room leader, and any team other than red goes into the
			// blue list.
			GlobalBattle.instance.m_Room.leaderIndex = player.userIndex;
			GlobalBattle.instance.m_Room.isCreate = true;
			GlobalBattle.instance.OnLineTeam = player.team;

			if (player.team == (byte)TYPE_TEAM.TYPE_TEAM_RED)
			{
				GlobalBattle.instance.roomInfoRed.Add(player);
			}
			else
			{
				GlobalBattle.instance.roomInfoBlue.Add(player);
			}

			GlobalBattle.instance.GameMode = gameMode;
			GlobalBattle.instance.GameType = gameType;

			NetworkManager.instance.m_nResult = (int)result;
		}

		// PSC_ITEM_DEL
		public static void DeleteItem(Byte[] packet)
		{
			Debug.Log("1.DeleteItem : " + packet.Length);

			int offset = HeaderLength;

			// Body: result byte and, on success, the uint database number of the removed item.
			TYPE_PSC_ITEM_DEL result = (TYPE_PSC_ITEM_DEL)packet[offset];		offset++;
			NetworkManager.instance.m_nResult = (int)result;

			Debug.Log("2.DeleteItem result : " + result);

			if (result != TYPE_PSC_ITEM_DEL.TYPE_PSC_ITEM_DEL_OK)
			{
				return;
			}

			uint dbNum = BitConverter.ToUInt32(packet, offset);					offset += 4;

			Debug.Log("3. db num : " + dbNum);

			// Only buyFlightItem is searched; buyDriveItem is not changed by this packet.
			for (int i = 0; i < SecurityPlayerPrefs.Instance.buyFlightItem.Count; i++)
			{
				if (SecurityPlayerPrefs.Instance.buyFlightItem[i].itemDBNum.Value == dbNum)
				{
					SecurityPlayerPrefs.Instance.buyFlightItem.RemoveAt(i);
				}
			}
		}

		// PSC_DO_CREATE_NICKNAME
		public static void DoCreateNickname(Byte[] packet)
		{
			Debug.Log("1.DoCreateNickname : " + packet.Length);

			int offset = HeaderLength;

			// Reads the result byte only to log it; m_nResult is not written here.
			byte result = packet[offset];

			Debug.Log("100.result : " + result);
		}

		// PSC_OVERLAP_CONNECT
		public static void DuplicatedLogin(Byte[] packet)
		{
			Debug.Log("1.DuplicatedLogin");

			int offset = HeaderLength;

			// Body: the uint userIndex of the duplicate login, which is only logged.
			uint userIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;

			Debug.Log("100.userIndex : " + userIndex);
		}

		// PSC_FREE_FLIGHT
		public static void FlightExperience(Byte[] packet)
		{
			int offset = HeaderLength;

			TYPE_PSC_FREE_FLIGHT result = (TYPE_PSC_FREE_FLIGHT)packet[offset];	offset++;
			NetworkManager.instance.m_nResult = (int)result;

			if (result != TYPE_PSC_FREE_FLIGHT.TYPE_PSC_FREE_FLIGHT_OK)
			{
				return;
			}

			// Success body: level byte, ushort experience, uint DP.
			byte userLv = packet[offset];										offset++;
			ushort userExp = BitConverter.ToUInt16(packet, offset);				offset += 2;
			uint dronPoint = BitConverter.ToUInt32(packet, offset);				offset += 4;

			// Compared before the overwrite below, so the flag is raised only when the level goes
			// up. For example, stored 4 and received 5 sets IsLevelUP; receiving 5 again leaves
			// the flag as it was, since it is never reset here.
			if (userLv > GlobalInstance.Instance.m_Login.UserLv)
			{
				GlobalInstance.Instance.IsLevelUP = true;
			}

			GlobalInstance.Instance.m_Login.UserLv = userLv;
			GlobalInstance.Instance.m_Login.UserExp = userExp;
			GlobalInstance.Instance.m_Login.DP = dronPoint;
		}

		// PSC_DIRECT_LOGIN
		public static void GameLogin(Byte[] packet)
		{
			int offset = HeaderLength;

			TYPE_PSC_DIRECT_LOGIN result = (TYPE_PSC_DIRECT_LOGIN)packet[offset];	offset++;
			NetworkManager.instance.m_nResult = (int)result;

			if (result != TYPE_PSC_DIRECT_LOGIN.TYPE_PSC_DIRECT_LOGIN_OK)
			{
				return;
			}

			// Fixed offsets on success: key 8–11, level 12, experience 13–14, flight time 15–18,
			// drive time 19–22, DP 23–26.
			GlobalInstance.Instance.m_Login.UserKey		= BitConverter.ToUInt32(packet, offset);		offset += 4;
			GlobalInstance.Instance.m_Login.UserLv		= packet[offset];								offset += 1;
			GlobalInstance.Instance.m_Login.UserExp		= BitConverter.ToUInt16(packet, offset);		offset += 2;
			GlobalInstance.Instance.m_Login.FlightTime	= BitConverter.ToUInt32(packet, offset);		offset += 4;
			GlobalInstance.Instance.m_Login.DriveTime	= BitConverter.ToUInt32(packet, offset);		offset += 4;
			GlobalInstance.Instance.m_Login.DP			= BitConverter.ToUInt32(packet, offset);		offset += 4;

			// Bytes 27–30 are read and discarded.
			uint reserved = BitConverter.ToUInt32(packet, offset);				offset += 4;

			// These ten ushort reads move the offset across bytes 31–50 (20 bytes); their values
			// are overwritten and never stored.
			ushort first = BitConverter.ToUInt16(packet, offset);				offset += 2;
			ushort second = BitConverter.ToUInt16(packet, offset);				offset += 2;
			ushort third = BitConverter.ToUInt16(packet, offset);				offset += 2;
			first = BitConverter.ToUInt16(packet, offset);						offset += 2;
			second = BitConverter.ToUInt16(packet, offset);						offset += 2;
			third = BitConverter.ToUInt16(packet, offset);						offset += 2;
			first = BitConverter.ToUInt16(packet, offset);						offset += 2;
			second = BitConverter.ToUInt16(packet, offset);						offset += 2;
			third = BitConverter.ToUInt16(packet, offset);						offset += 2;
			ushort fourth = BitConverter.ToUInt16(packet, offset);				offset += 2;

			// Read from bytes 51–52, so a successful reply must be at least 53 bytes.
			GlobalInstance.Instance.m_Login.LvUPPoint	= BitConverter.ToUInt16(packet, offset);		offset += 2;
		}

		// PSC_ROOM_GAME_MODE
		public static void GameMode(Byte[] packet)
		{
			Debug.Log("1.GameMode : " + packet.Length);

			int offset = HeaderLength;

			// Only the result byte is read and stored in m_nResult.
			NetworkManager.instance.m_nResult = packet[offset];					offset++;
		}

		// PSC_INV_ITEM
		public static void InventoryItem(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body: uint item count, then 8-byte records of uint dbNum and uint itemNum.
			uint itemCount = BitConverter.ToUInt32(packet, offset);				offset += 4;

			// Both owned-item lists are emptied before refilling, so the packet replaces the whole
			// inventory.
			if (SecurityPlayerPrefs.Instance.buyFlightItem.Count > 0)
			{
				SecurityPlayerPrefs.Instance.buyFlightItem.Clear();
			}
			SecurityPlayerPrefs.Instance.buyDriveItem.Clear();

			// Stops at the announced count or when fewer than 8 bytes remain, so a short packet
			// loads only its complete records.
			for (int i = 0; i < itemCount && offset + 8 <= packet.Length; i++)
			{
				uint dbNum = BitConverter.ToUInt32(packet, offset);				offset += 4;
				uint itemNum = BitConverter.ToUInt32(packet, offset);			offset += 4;

				SecurityPlayerPrefs.PlayerPrefsBuyItem item = new SecurityPlayerPrefs.PlayerPrefsBuyItem();
				item.itemDBNum.Value = dbNum;
				item.itemNum.Value = itemNum;

				// The item catalogue decides the list: items whose equip style is Flight go to
				// buyFlightItem, and all others go to buyDriveItem.
				if (LanneBex.Manager.ItemManager.Instance.GetEquipStyle(itemNum) == LanneBex.Item.EquipStyle.Flight)
					SecurityPlayerPrefs.Instance.buyFlightItem.Add(item);
				else
					SecurityPlayerPrefs.Instance.buyDriveItem.Add(item);
			}
		}

		// PSC_DRON_REVIVAL
		public static void ItemHeal(Byte[] packet)
		{
			Debug.Log("1.ItemHeal : " + packet.Length);

			int offset = HeaderLength;

			// Body: uint userIndex and the uint hp to set. The value replaces hp rather than
			// adding to it.
			uint userIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;
			uint hp = BitConverter.ToUInt32(packet, offset);					offset += 4;

			bool found = false;
			for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; i++)
			{
				if (GlobalBattle.instance.m_BlueTeam[i].userIndex == userIndex)
				{
					found = true;
					GlobalBattle.instance.m_BlueTeam[i].hp = hp;
					// m_BuffPlayer.hp is set to the same value whenever a team entry matches.
					GlobalBattle.instance.m_BuffPlayer.hp = hp;
					break;
				}
			}

			if (!found)
			{
				for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; i++)
				{
					if (GlobalBattle.instance.m_RedTeam[i].userIndex == userIndex)
					{
						GlobalBattle.instance.m_RedTeam[i].hp = hp;
						GlobalBattle.instance.m_BuffPlayer.hp = hp;
						break;
					}
				}
			}
		}

		// PSC_ITEM_SLOT_IN
		public static void ItemQuickSlotIn(Byte[] packet)
		{
			int offset = HeaderLength;

			// Success body: uint userIndex, body mode byte, slot number byte and ushort item
			// number, so the packet is 16 bytes.
			byte result = packet[offset];										offset++;
			NetworkManager.instance.m_nResult = result;

			if (result != (byte)TYPE_PSC_ITEM_SLOT_IN.TYPE_PSC_ITEM_SLOT_IN_OK)
			{
				return;
			}

			uint userIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;
			byte bodyMode = packet[offset];										offset++;
			byte slotNum = packet[offset];										offset++;
			ushort itemNum = BitConverter.ToUInt16(packet, offset);				offset += 2;

			// The account's own slot data changes only when the slot belongs to the local user.
			if (userIndex == GlobalInstance.Instance.m_Login.UserIndex)
			{
				GlobalInstance.Instance.SetSlotItem(bodyMode, slotNum, itemNum);
			}

			// Guarded against null so a slot reply that arrives while no battle state exists still
			// updates GlobalInstance.
			if (GlobalBattle.instance != null)
			{
				GlobalBattle.instance.SetMemberItem(userIndex, bodyMode, slotNum, itemNum);
			}
		}

		// PSC_ITEM_SLOT_OUT
		public static void ItemQuickSlotOut(Byte[] packet)
		{
			Debug.Log("1.ItemQuickSlotOut : " + packet.Length);

			int offset = HeaderLength;

			byte result = packet[offset];										offset++;
			NetworkManager.instance.m_nResult = result;

			Debug.Log("2. result : " + result);

			if (result != (byte)TYPE_PSC_ITEM_SLOT_OUT.TYPE_PSC_ITEM_SLOT_OUT_OK)
			{
				return;
			}

			uint userIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;
			byte bodyMode = packet[offset];										offset++;
			byte slotNum = packet[offset];										offset++;

			if (GlobalBattle.instance != null)
			{
				// An item number of 0 marks the slot as empty for that member. GlobalInstance's
				// slot data is not changed by this packet.
				GlobalBattle.instance.SetMemberItem(userIndex, bodyMode, slotNum, 0);
			}

			Debug.Log("100.slotNum : " + slotNum);
		}

		// PSC_MEMBER_IN
		public static void MemberIn(Byte[] packet)
		{
			int offset = HeaderLength;

			BattlePlayer player = new BattlePlayer();

			// Fixed part: uint userIndex, five single bytes, then eight ushort slots (four flight,
			// then four drive). That is 25 bytes, so the nickname starts at offset 32.
			player.userIndex		= BitConverter.ToUInt32(packet, offset);		offset += 4;
			player.level			= packet[offset];								offset++;
			player.droneType		= packet[offset];								offset++;
			player.team				= packet[offset];								offset++;
			player.placeNum			= packet[offset];								offset++;
			player.observer			= packet[offset];								offset++;
			player.flightSlotOne	= BitConverter.ToUInt16(packet, offset);		offset += 2;
			player.flightSlotTwo	= BitConverter.ToUInt16(packet, offset);		offset += 2;
			player.flightSlotThree	= BitConverter.ToUInt16(packet, offset);		offset += 2;
			player.flightSlotFour	= BitConverter.ToUInt16(packet, offset);		offset += 2;
			player.driveSlotOne		= BitConverter.ToUInt16(packet, offset);		offset += 2;
			player.driveSlotTwo		= BitConverter.ToUInt16(packet, offset);		offset += 2;
			player.driveSlotThree	= BitConverter.ToUInt16(packet, offset);		offset += 2;
			player.driveSlotFour	= BitConverter.ToUInt16(packet, offset);		offset += 2;

			// All bytes from here to the end are decoded as the nickname, with nothing trimmed.
			int str_length = packet.Length - offset;
			Byte[] nick_name = new Byte[str_length];
			Array.Copy(packet, offset, nick_name, 0, str_length);
			offset += str_length;

			player.nickName = Encoding.Unicode.GetString(nick_name);

			if (player.team == (byte)TYPE_TEAM.TYPE_TEAM_RED)
			{
				GlobalBattle.instance.roomInfoRed.Add(player);

				// The list always holds at least the player just added, so it is always sorted by
				// placeNum here.
				if (GlobalBattle.instance.roomInfoRed.Count > 0)
				{
					GlobalBattle.instance.roomInfoRed.Sort(
						delegate(BattlePlayer left, BattlePlayer right)
						{
							return left.placeNum.CompareTo(right.placeNum);
						}
					);
				}
			}
			else
			{
				GlobalBattle.instance.roomInfoBlue.Add(player);

				if (GlobalBattle.instance.roomInfoBlue.Count > 0)
				{
					GlobalBattle.instance.roomInfoBlue.Sort(
						delegate(BattlePlayer left, BattlePlayer right)
						{
							return left.placeNum.CompareTo(right.placeNum);
						}
					);
				}
			}
		}

		// PSC_MEMBER_OUT
		public static void MemberOut(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body: the leaving user, then the new leader, which is stored before the search, so
			// leadership changes even when the user is not found.
			uint userIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;
			uint bossIndex = BitConverter.ToUInt32(packet, offset);				offset += 4;

			GlobalBattle.instance.m_Room.leaderIndex = bossIndex;

			bool found = false;
			// Searched from the end, blue first, and stopping at the first match.
			for (int i = GlobalBattle.instance.roomInfoBlue.Count - 1; i >= 0; i--)
			{
				if (userIndex == GlobalBattle.instance.roomInfoBlue[i].userIndex)
				{
					found = true;
					GlobalBattle.instance.roomInfoBlue.Remove(GlobalBattle.instance.roomInfoBlue[i]);
					break;
				}
			}

			if (!found)
			{
				for (int i = GlobalBattle.instance.roomInfoRed.Count - 1; i >= 0; i--)
				{
					if (userIndex == GlobalBattle.instance.roomInfoRed[i].userIndex)
					{
						GlobalBattle.instance.roomInfoRed.Remove(GlobalBattle.instance.roomInfoRed[i]);
						break;
					}
				}
			}

			// Both lists are re-sorted by placeNum after the removal.
			if (GlobalBattle.instance.roomInfoBlue.Count > 0)
			{
				GlobalBattle.instance.roomInfoBlue.Sort(
					delegate(BattlePlayer left, BattlePlayer right)
					{
						return left.placeNum.CompareTo(right.placeNum);
					}
				);
			}

			if (GlobalBattle.instance.roomInfoRed.Count > 0)
			{
				GlobalBattle.instance.roomInfoRed.Sort(
					delegate(BattlePlayer left, BattlePlayer right)
					{
						return left.placeNum.CompareTo(right.placeNum);
					}
				);
			}
		}

		// PSC_INFOMATION_TEXT
		public static void Notice(Byte[] packet)
		{
			int offset = HeaderLength;

			// The whole body after the header is treated as one UTF-16 text.
			int str_length = packet.Length - offset;
			Byte[] message = new Byte[str_length];
			Array.Copy(packet, offset, message, 0, str_length - 1);
			offset += str_length;

			string sMessage = Encoding.Unicode.GetString(message);
		}

		// PSC_ITEM_SLOT_LIST
		public static void QuickSlotList(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body: eight ushort item numbers, four flight slots then four drive slots, 16 bytes
			// in all.
			ushort flightOne = BitConverter.ToUInt16(packet, offset);			offset += 2;
			ushort flightTwo = BitConverter.ToUInt16(packet, offset);			offset += 2;
			ushort flightThree = BitConverter.ToUInt16(packet, offset);			offset += 2;
			ushort flightFour = BitConverter.ToUInt16(packet, offset);			offset += 2;
			ushort driveOne = BitConverter.ToUInt16(packet, offset);			offset += 2;
			ushort driveTwo = BitConverter.ToUInt16(packet, offset);			offset += 2;
			ushort driveThree = BitConverter.ToUInt16(packet, offset);			offset += 2;
			ushort driveFour = BitConverter.ToUInt16(packet, offset);			offset += 2;

			SecurityPlayerPrefs.Instance.saveSlot.flightOneItemNum.Value = flightOne;
			SecurityPlayerPrefs.Instance.saveSlot.flightTwoItemNum.Value = flightTwo;
			SecurityPlayerPrefs.Instance.saveSlot.flightThreeItemNum.Value = flightThree;
			SecurityPlayerPrefs.Instance.saveSlot.flightFourItemNum.Value = flightFour;
			SecurityPlayerPrefs.Instance.saveSlot.driveOneItemNum.Value = driveOne;
			SecurityPlayerPrefs.Instance.saveSlot.driveTwoItemNum.Value = driveTwo;
			SecurityPlayerPrefs.Instance.saveSlot.driveThreeItemNum.Value = driveThree;
			SecurityPlayerPrefs.Instance.saveSlot.driveFourItemNum.Value = driveFour;
		}

		// PSC_ROOM_IN
		public static void RoomIn(Byte[] packet)
		{
			int offset = HeaderLength;

			// Only TYPE_PSC_ROOM_IN_OK continues; other values stay in m_nResult.
			NetworkManager.instance.m_nResult = packet[offset];					offset++;

			if (NetworkManager.instance.m_nResult != (int)TYPE_PSC_ROOM_IN.TYPE_PSC_ROOM_IN_OK)
			{
				return;
			}

			BattlePlayer me = new BattlePlayer();

			// Fixed part: roomKey, leaderIndex, member count, own team, own place, game mode, game
			// type and a skipped byte. Member records therefore start at offset 22.
			uint roomKey = BitConverter.ToUInt32(packet, offset);				offset += 4;
			uint leaderIndex = BitConverter.ToUInt32(packet, offset);			offset += 4;
			int memberCount = packet[offset];									offset++;
			me.team = packet[offset];											offset++;
			me.placeNum = packet[offset];										offset++;
			byte gameMode = packet[offset];										offset++;
			byte gameType = packet[offset];										offset++;
			byte reserved = packet[offset];										offset++;

			// The local entry takes its identity from the login data, and its team becomes
			// OnLineTeam.
			me.userIndex = GlobalInstance.Instance.m_Login.UserIndex;
			me.nickName = GlobalInstance.Instance.m_Login.NickName;

			GlobalBattle.instance.m_Room.roomKey = roomKey;
			GlobalBattle.instance.m_Room.leaderIndex = leaderIndex;
			GlobalBattle.instance.m_Room.isCreate = true;
			GlobalBattle.instance.GameMode = gameMode;
			GlobalBattle.instance.GameType = gameType;
			GlobalBattle.instance.OnLineTeam = me.team;

			// Each member record is uint userIndex, level byte, UTF-16 nickname with a two-byte
			// terminator, then 21 bytes: drone, team, place, ready, observer, and eight ushort
			// slots. The loop needs 5 bytes for the first two fields before it starts a record.
			for (int i = 0; i < memberCount && offset + 5 <= packet.Length; i++)
			{
				BattlePlayer member = new BattlePlayer();

				member.userIndex = BitConverter.ToUInt32(packet, offset);		offset += 4;
				member.level = packet[offset];									offset++;

				int str_length = packet.Length - offset;
				Byte[] nick_name = new Byte[str_length];
				Array.Copy(packet, offset, nick_name, 0, str_length);

				// Finds the nickname's byte length up to the first NUL character and adds 2 for
				// the terminator, as in BattleEnd.
				str_length = GetStringToByteLength(Encoding.Unicode.GetString(nick_name), Encoding.Unicode);
				str_length += 2;

				// 21 is the fixed tail after the name. A record that would run past the packet
				// ends the loop, keeping the members added so far.
				if (offset + str_length + 21 > packet.Length)
				{
					break;
				}

				nick_name = new Byte[str_length];
				Array.Copy(packet, offset, nick_name, 0, str_length - 1);
				offset += str_length;

				member.nickName			= Encoding.Unicode.GetString(nick_name).TrimEnd('\0');
				member.droneType		= packet[offset];								offset++;
				member.team				= packet[offset];								offset++;
				member.placeNum			= packet[offset];								offset++;
				member.ready			= packet[offset];								offset++;
				member.observer			= packet[offset];								offset++;
				member.flightSlotOne	= BitConverter.ToUInt16(packet, offset);		offset += 2;
				member.flightSlotTwo	= BitConverter.ToUInt16(packet, offset);		offset += 2;
				member.flightSlotThree	= BitConverter.ToUInt16(packet, offset);		offset += 2;
				member.flightSlotFour	= BitConverter.ToUInt16(packet, offset);		offset += 2;
				member.driveSlotOne		= BitConverter.ToUInt16(packet, offset);		offset += 2;
				member.driveSlotTwo		= BitConverter.ToUInt16(packet, offset);		offset += 2;
				member.driveSlotThree	= BitConverter.ToUInt16(packet, offset);		offset += 2;
				member.driveSlotFour	= BitConverter.ToUInt16(packet, offset);		offset += 2;

				if (member.team == (byte)TYPE_TEAM.TYPE_TEAM_RED)
				{
					GlobalBattle.instance.roomInfoRed.Add(member);
				}
				else
				{
					GlobalBattle.instance.roomInfoBlue.Add(member);
				}
			}

			// Both lists are sorted by placeNum once all members are in.
			if (GlobalBattle.instance.roomInfoBlue.Count > 0)
			{
				GlobalBattle.instance.roomInfoBlue.Sort(
					delegate(BattlePlayer left, BattlePlayer right)
					{
						return left.placeNum.CompareTo(right.placeNum);
					}
				);
			}

			if (GlobalBattle.instance.roomInfoRed.Count > 0)
			{
				GlobalBattle.instance.roomInfoRed.Sort(
					delegate(BattlePlayer left, BattlePlayer right)
					{
						return left.placeNum.CompareTo(right.placeNum);
					}
				);
			}
		}

		// PSC_ROOM_OUT
		public static void RoomOut(Byte[] packet)
		{
			int offset = HeaderLength;

			NetworkManager.instance.m_nResult = packet[offset];					offset++;
		}

		// PSC_SHOP_ITEM
		public static void ShopItem(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body: uint count, then one ushort item number per entry, stored as SecurityUInt32
			// values after the list is cleared.
			uint itemCount = BitConverter.ToUInt32(packet, offset);				offset += 4;

			SecurityPlayerPrefs.Instance.shopItemNumList.Clear();

			// Stops at the count or when fewer than 2 bytes remain.
			for (int i = 0; i < itemCount && offset + 2 <= packet.Length; i++)
			{
				ushort itemNum = BitConverter.ToUInt16(packet, offset);			offset += 2;

				SecurityPlayerPrefs.Instance.shopItemNumList.Add(new SecurityUInt32(itemNum));
			}
		}

		public static void UnderAttack(Byte[] packet)
		{
			int offset = HeaderLength;

			// Body: attacker uint, target uint, the target's new hp as uint, and a ushort item, so
			// the packet is 21 bytes.
			uint attackUser = BitConverter.ToUInt32(packet, offset);			offset += 4;
			uint underAttackUser = BitConverter.ToUInt32(packet, offset);		offset += 4;
			uint hp = BitConverter.ToUInt32(packet, offset);					offset += 4;
			ushort item = BitConverter.ToUInt16(packet, offset);				offset += 2;

			// The item is stored before the search, so it changes even when no target matches.
			GlobalBattle.instance.serverUnderAttackItem = item;

			bool found = false;
			for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; i++)
			{
				// Entries with hp 0 are skipped, so an update for a player already dead is
				// ignored, and the attacker and target fields keep their old values.
				if (GlobalBattle.instance.m_BlueTeam[i].hp > 0 && GlobalBattle.instance.m_BlueTeam[i].userIndex == underAttackUser)
				{
					found = true;
					BattlePlayer player = GlobalBattle.instance.m_BlueTeam[i];
					player.hp = hp;
					GlobalBattle.instance.m_BlueTeam[i] = player;
					GlobalBattle.instance.m_AttackUser = attackUser;
					GlobalBattle.instance.m_UnderAttackUser = underAttackUser;
					break;
				}
			}

			if (!found)
			{
				for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; i++)
				{
					if (GlobalBattle.instance.m_RedTeam[i].hp > 0 && GlobalBattle.instance.m_RedTeam[i].userIndex == underAttackUser)
					{
						BattlePlayer player = GlobalBattle.instance.m_RedTeam[i];
						player.hp = hp;
						GlobalBattle.instance.m_RedTeam[i] = player;
						GlobalBattle.instance.m_AttackUser = attackUser;
						GlobalBattle.instance.m_UnderAttackUser = underAttackUser;
						break;
					}
				}
			}
		}

		// PSC_NICKNAME_UPDATE
		public static void UpdateNickname(Byte[] packet)
		{
			int offset = HeaderLength;

			// On success the rest of the packet is the new nickname in UTF-16.
			TYPE_PSC_NICKNAME_UPDATE result = (TYPE_PSC_NICKNAME_UPDATE)packet[offset];	offset++;
			NetworkManager.instance.m_nResult = (int)result;

			if (result != TYPE_PSC_NICKNAME_UPDATE.TYPE_NICKNAME_UPDATE_OK)
			{
				return;
			}

			int str_length = packet.Length - offset;
			Byte[] nick_name = new Byte[str_length];
			Array.Copy(packet, offset, nick_name, 0, str_length - 1);
			offset += str_length;

			string sNick = Encoding.Unicode.GetString(nick_name);

			// Trailing NUL characters are removed before storing; the log below still prints the
			// untrimmed text.
			GlobalInstance.Instance.m_Login.NickName = sNick.TrimEnd('\0');

			Debug.Log("100.nickname : " + sNick + ",   len : " + nick_name.Length);
		}
		
		/// <summary>
		/// Builds the channel login request. After the header come a server ushort, a user ushort
		/// and the login type byte, then game name, email, password and device id, each encoded
		/// with the code page and ended by a single zero byte.
		/// </summary>
		public class CSChLogin
		{
			private Byte[] m_bPacket;
			
			public CSChLogin(UInt16 command)
			{
				PK_T_HEAD _head = new PK_T_HEAD();

				UInt16 user;
				UInt16 server;
				Byte bType;


				// Every string in this packet is written with this code-page encoding, not with
				// UTF-16.
				Encoding enc = System.Text.Encoding.GetEncoding(51949);

				string szEmail = GlobalInstance.Instance.Email;
				string szPassword = GlobalInstance.Instance.Password;
				string szDeviceID = GlobalInstance.Instance.Serial;

				// sizeof(PK_T_HEAD)											head
				int head          = Marshal.SizeOf(_head);
				// sizeof(UInt16)											user			
				// sizeof(UInt16)											server			
				// sizeof(Byte)												bType			
				int userServerTypeLength	  = 5;
				// Field sizes are counted in UTF-16 bytes while the strings are written with the
				// code page. For ASCII text each field reserves about twice what is written, and
				// the unused tail of the buffer stays zero.
				int gameNameLength = System.Text.Encoding.Unicode.GetByteCount(m_sGameName);
				
				// length(char) + unicode
				int emailLength		  = System.Text.Encoding.Unicode.GetByteCount(szEmail);
				// length(char) + unicode
				int passwordLength	  = System.Text.Encoding.Unicode.GetByteCount(szPassword);
				// length(char) + unicode
				int deviceIDLength	  = System.Text.Encoding.Unicode.GetByteCount(szDeviceID);
				
				// sizeof(char)												(ack_check)
				int session		  = 1;

				// Write position inside m_bPacket; it only moves forward.
				int offset = 0;

				// 최종 패킷 사이즈
				UInt16 buffSize = (UInt16)(head + userServerTypeLength + (gameNameLength + 1) + (emailLength + 1) + (passwordLength + 1) + (deviceIDLength + 1) + session);

				// Sized as 7 + 5 + each counted string length plus one + 1. For example, "PATRON"
				// counts as 12 + 1 = 13 bytes but takes only 6 + 1 when written.
				this.m_bPacket = new Byte[buffSize];

				// m_size carries the full buffer length, so the zero tail is sent as part of the
				// packet.
				_head.m_size		= buffSize;
				_head.m_cmd			= command;
				_head.m_SessionID	= (UInt16)0;
				_head.m_comm		= (Byte)0;

				Byte[] h = StructureToByte(_head);
				Array.Copy(h, 0, this.m_bPacket, offset, h.Length);
				offset += h.Length;

				// Both values are fixed at 1. The server value is written first and the user value
				// second.
				user = 1;
				server = 1;
				// The login type is the only per-user value in the fixed part.
				bType = GlobalInstance.Instance.LoginType;

				Byte[] serverByte = BitConverter.GetBytes(server);
				Byte[] userByte = BitConverter.GetBytes(user);

				// 유저/서버
				Array.Copy(serverByte, 0, this.m_bPacket, offset, serverByte.Length);
				offset += serverByte.Length;
				Array.Copy(userByte, 0, this.m_bPacket, offset, userByte.Length);
				offset += userByte.Length;

				this.m_bPacket[offset] = bType;
				offset += 1;

				Byte[] sGameURL = enc.GetBytes(m_sGameName);

				Array.Copy(sGameURL, 0, this.m_bPacket, offset, sGameURL.Length);
				offset += sGameURL.Length;
				// A single zero byte is enough as terminator because the code-page text is
				// byte-oriented.
				this.m_bPacket[offset] = 0;	// 문자열 끝은 NULL
				offset += 1;

				Byte[] sEmail = enc.GetBytes(szEmail);

				Array.Copy(sEmail, 0, this.m_bPacket, offset, sEmail.Length);
				offset += sEmail.Length;
				this.m_bPacket[offset] = 0;	// 문자열 끝은 NULL
				offset += 1;

				Byte[] sPassword = enc.GetBytes(szPassword);
				
				Array.Copy(sPassword, 0, this.m_bPacket, offset, sPassword.Length);
				offset += sPassword.Length;
				this.m_bPacket[offset] = 0;	// 문자열 끝은 NULL
				offset += 1;

				Byte[] sDeviceID = enc.GetBytes(szDeviceID);
				
				Array.Copy(sDeviceID, 0, this.m_bPacket, offset, sDeviceID.Length);
				offset += sDeviceID.Length;
				this.m_bPacket[offset] = 0;	// 문자열 끝은 NULL
				offset += 1;
			}
			
			/// <summary>
			/// Returns the internal array itself, so changes made by a caller show up in this
			/// object.
			/// </summary>
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}
		
		// _MSG_PSC_CH_USER_LOGIN
		public class SCChannelLogin
		{
			public TYPE_PSC_CH_USER_LOGIN result;
			public MSG_PSC_CH_USER_LOGIN login;
			
			public string sEmail;
			
			/// <summary>
			/// Parses a channel login reply. The result goes into m_nResult, and only a successful
			/// reply goes on to fill m_Login, the email and the nickname.
			/// </summary>
			public SCChannelLogin(Byte[] packet)
			{
				int offset = HeaderLength;
				
				result							= (TYPE_PSC_CH_USER_LOGIN)packet[offset];		offset++;
				NetworkManager.instance.m_nResult = (int)result;
				
				if(result != TYPE_PSC_CH_USER_LOGIN.TYPE_PSC_CH_USER_LOGIN_OK)
				{
					return;
				}
				
				// The fixed success part is 52 bytes: two uints, two bytes, a ushort and ten
				// uints. The email therefore starts at offset 60.
				GlobalInstance.Instance.m_Login.UserIndex			= BitConverter.ToUInt32(packet, offset);		offset += 4;
				GlobalInstance.Instance.m_Login.UserKey			= BitConverter.ToUInt32(packet, offset);		offset += 4;
				
				GlobalInstance.Instance.m_Login.DroneType		= packet[offset];								offset += 1;
				GlobalInstance.Instance.m_Login.UserLv			= packet[offset];								offset += 1;
				GlobalInstance.Instance.m_Login.UserExp			= BitConverter.ToUInt16(packet, offset);		offset += 2;
				GlobalInstance.Instance.m_Login.Score			= BitConverter.ToUInt32(packet, offset);		offset += 4;
				GlobalInstance.Instance.m_Login.BattleCount		= BitConverter.ToUInt32(packet, offset);		offset += 4;
				GlobalInstance.Instance.m_Login.BattleWin		= BitConverter.ToUInt32(packet, offset);		offset += 4;
				GlobalInstance.Instance.m_Login.BattleLose		= BitConverter.ToUInt32(packet, offset);		offset += 4;
				GlobalInstance.Instance.m_Login.BattleDraw		= BitConverter.ToUInt32(packet, offset);		offset += 4;	// 무승부
				GlobalInstance.Instance.m_Login.BattleKill		= BitConverter.ToUInt32(packet, offset);		offset += 4;	// 킬수
				GlobalInstance.Instance.m_Login.FlightTime		= BitConverter.ToUInt32(packet, offset);		offset += 4;
				GlobalInstance.Instance.m_Login.DriveTime		= BitConverter.ToUInt32(packet, offset);		offset += 4;
				GlobalInstance.Instance.m_Login.DP				= BitConverter.ToUInt32(packet, offset);		offset += 4;
				GlobalInstance.Instance.m_Login.UnixTime		= BitConverter.ToUInt32(packet, offset);		offset += 4;	// Server Time

				// Unity's Time.time, seconds since the game started, recorded when the account
				// data arrives.
				GlobalInstance.Instance.LoginTime = Time.time;



				Encoding enc = System.Text.Encoding.GetEncoding(51949);
				int		 str_length	= packet.Length - offset;
				Byte[] email = new Byte[str_length];
				Array.Copy(packet, offset, email, 0, str_length);
				
				// The email is code-page text, so its length is counted in that encoding up to the
				// first NUL, plus 1 for its single-byte terminator.
				str_length									= GetStringToByteLength(enc.GetString(email), enc);
				str_length++;

				email = new Byte[str_length];
				Array.Copy(packet, offset, email, 0, str_length - 1);
				offset												+= str_length;
				
				// Converted from the code page to UTF-16 so it can be held as a .NET string.
				sEmail = Encoding.Unicode.GetString(Encoding.Convert(enc, Encoding.Unicode, email)); 
				
				// Everything after the email is the UTF-16 nickname, and trailing NULs are trimmed
				// when it is stored.
				str_length				= packet.Length - offset;
				Byte[] nick_name		= new Byte[str_length];
				Array.Copy(packet, offset, nick_name, 0, str_length - 1);
				offset					+= str_length;
				
				string sNick		= Encoding.Unicode.GetString(nick_name);
				
				GlobalInstance.Instance.m_Login.NickName		= sNick.TrimEnd('\0');
			}
		}

		// _MSG_PSC_CH_DO_LOGIN
		public class SCDoLogin
		{
			public TYPE_PSC_CH_DO_LOGIN result;
			public byte bDump;
			public byte bPwKey;

			/// <summary>
			/// Parses the do-login reply: the result goes into m_nResult, and only on OK are the
			/// two following bytes kept in bDump and bPwKey.
			/// </summary>
			public SCDoLogin(Byte[] packet)
			{
				int offset = HeaderLength;

				result							= (TYPE_PSC_CH_DO_LOGIN)packet[offset];		offset++;
				NetworkManager.instance.m_nResult = (int)result;

				if(result != TYPE_PSC_CH_DO_LOGIN.TYPE_PSC_CH_DO_LOGIN_OK)
				{
					return;
				}

				bDump							= packet[offset];								offset++;
				bPwKey							= packet[offset];								offset++;
			}
		}
		
		//  PCS_DO_CREATE_NICKNAME,						// 최초 로그인 후 생성
		public class CSCreateNickname
		{
			private Byte[] m_bPacket;
			
			/// <summary>
			/// Layout: header, the UTF-16 nickname, a two-byte NUL terminator and a trailing
			/// session byte. For example, a 3-character nickname is 6 bytes, so the packet is 7 + 8
			/// + 1 = 16 bytes.
			/// </summary>
			public CSCreateNickname(UInt16 command)
			{
				Debug.Log("1.CSCreateNickname");
				
				PK_T_HEAD _head = new PK_T_HEAD();
				
				// sizeof(PK_T_HEAD)											head
				int head          = Marshal.SizeOf(_head);
				
				// length(char) + unicode
				int szNick		  = System.Text.Encoding.Unicode.GetByteCount(GlobalInstance.Instance.NickName);
				
				// sizeof(char)												(ack_check)
				int session		  = 1;
				
				int offset = 0;
				
				// 최종 패킷 사이즈
				UInt16 buffSize = (UInt16)(head + (szNick + 2) + session);
				
				this.m_bPacket = new Byte[buffSize];
				
				_head.m_size		= buffSize;
				_head.m_cmd			= command;
				_head.m_SessionID	= (UInt16)0;
				_head.m_comm		= (Byte)0;
				
				Byte[] h = StructureToByte(_head);
				Array.Copy(h, 0, this.m_bPacket, offset, h.Length);
				offset += h.Length;
				
				Byte[] sNick = Encoding.Unicode.GetBytes(GlobalInstance.Instance.NickName);
				Array.Copy(sNick, 0, this.m_bPacket, offset, sNick.Length);
				offset += sNick.Length;
				
				
				// Both terminator bytes are written explicitly; the session byte after them is
				// left at zero from array creation.
				this.m_bPacket[offset] = 0;
				this.m_bPacket[offset+1] = 0;	// 문자열 끝은 NULL
				offset += 1;
				
				Debug.Log("100.nick : " + GlobalInstance.Instance.NickName + ",   len : " + sNick.Length + ",   len : " + buffSize + ",   count : " + offset);
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}
		
		/// <summary>
		/// Builds a 12-byte team-change request: header, 4 bytes counted for the user, and a
		/// session byte.
		/// </summary>
		public class CSChangeTeam
		{
			private Byte[] m_bPacket;
			
			public CSChangeTeam(UInt16 command)
			{
				PK_T_HEAD _head = new PK_T_HEAD();
				
				// sizeof(PK_T_HEAD)											head
				int head          = Marshal.SizeOf(_head);
				
				int user		  = 4;// sizeof(UInt32)											user
				
				// sizeof(char)												(ack_check)
				int session		  = 1;
				
				int offset = 0;
				
				// 최종 패킷 사이즈
				
				UInt16 buffSize = (UInt16)(head + user + session);
				
				this.m_bPacket = new byte[buffSize];
				
				_head.m_size		= buffSize;
				_head.m_cmd			= command;
				_head.m_SessionID	= (UInt16)0;
				_head.m_comm		= (Byte)0;
				
				Byte[] h = StructureToByte(_head);
				Array.Copy(h, 0, this.m_bPacket, offset, h.Length);
				offset += h.Length;
				
				// Only one byte, m_bParameter[0], is written, at offset 7. The other four body
				// bytes remain zero.
				this.m_bPacket[offset] = NetworkManager.instance.m_bParameter[0];
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}
			
			
		
		/// <summary>
		/// Builds a 9-byte room-creation request whose single body byte is always 0.
		/// </summary>
		public class CSCreateRoom
		{
			private Byte[] m_bPacket;
			
			public CSCreateRoom(UInt16 command)
			{
				Debug.Log("1.CSCreateRoom");
				
				PK_T_HEAD _head = new PK_T_HEAD();
				
				// sizeof(PK_T_HEAD)											head
				int head          = Marshal.SizeOf(_head);

				int device		  = 1;// sizeof(Byte)												device
				
				// sizeof(char)												(ack_check)
				int session		  = 1;

				int offset = 0;

				// 최종 패킷 사이즈
				
				UInt16 buffSize = (UInt16)(head + device + session);

				this.m_bPacket = new byte[buffSize];

				_head.m_size		= buffSize;
				_head.m_cmd			= command;
				_head.m_SessionID	= (UInt16)0;
				_head.m_comm		= (Byte)0;

				Byte[] h = StructureToByte(_head);
				Array.Copy(h, 0, this.m_bPacket, offset, h.Length);
				offset += h.Length;
				
				this.m_bPacket[offset] = 0;
				offset += 1;
				
				Debug.Log("100.device : " + this.m_bPacket[offset-1]);
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}
		
		// PCS_ROOM_IN						// 방 입장
		public class CSRoomIn
		{
			/// <summary>
			/// Builds a 12-byte room-entry request. The size assumes m_unParameter[0] converts to 4
			/// bytes.
			/// </summary>
			Byte[] m_bPacket;
			
			public CSRoomIn(UInt16 iCmd)
			{
				PK_T_HEAD _head = new PK_T_HEAD();
				
				int offset		= 0;
				
				// sizeof(PK_T_HEAD)										head
				int head         = Marshal.SizeOf(_head);
				
				int user		  = 4;// sizeof(UInt32)										user
				
				// sizeof(Byte)												(ack_check)
				int session       = 1;
				
				UInt16 size       = (UInt16)(head + user + session);
				
				m_bPacket		 = new byte[size];
				
				_head.m_size		= size;
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead = StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset += phead.Length;
				
				// The value must be in m_unParameter[0] before the constructor runs; it is written
				// at offset 7.
				Byte[] nTemp = BitConverter.GetBytes(NetworkManager.instance.m_unParameter[0]);
				Array.Copy(nTemp, 0, m_bPacket, offset, nTemp.Length);
				offset += nTemp.Length;
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}

		// PCS_DIRECT_LOGIN
		public class CSGameLogin
		{
			/// <summary>
			/// Builds a 16-byte direct-login request in the same order as MSG_PCS_DIRECT_LOGIN:
			/// user from m_unParameter[0], then key from m_unParameter[1], then a zero session
			/// byte.
			/// </summary>
			Byte[] m_bPacket;

			public CSGameLogin(UInt16 iCmd)
			{
				PK_T_HEAD _head = new PK_T_HEAD();

				int offset		= 0;

				// sizeof(PK_T_HEAD)										head
				int head         = Marshal.SizeOf(_head);

				int user		  = 4;// sizeof(UInt32)										user
				int key			  = 4;// sizeof(UInt32)										key

				// sizeof(Byte)												(ack_check)
				int session       = 1;

				UInt16 size       = (UInt16)(head + user + key + session);

				m_bPacket		 = new byte[size];

				_head.m_size		= size;
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead = StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset += phead.Length;

				Byte[] userTemp = BitConverter.GetBytes(NetworkManager.instance.m_unParameter[0]);
				Byte[] keyTemp = BitConverter.GetBytes(NetworkManager.instance.m_unParameter[1]);
				Array.Copy(userTemp, 0, m_bPacket, offset, userTemp.Length);
				offset += userTemp.Length;
				Array.Copy(keyTemp, 0, m_bPacket, offset, keyTemp.Length);
				offset += keyTemp.Length;
			}

			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}
		
		/// <summary>
		/// Builds a 9-byte game-mode request: the mode from m_bParameter[0] at offset 7, then a 0
		/// written into the last byte.
		/// </summary>
		public class CSGameMode
		{
			Byte[] m_bPacket;
			
			public CSGameMode(UInt16 iCmd)
			{
				PK_T_HEAD _head = new PK_T_HEAD();
				
				int offset		= 0;
				
				// sizeof(PK_T_HEAD)											head
				int head         = Marshal.SizeOf(_head);
				int gamemode	 = 1;
				// sizeof(Byte)												(ack_check)
				int session			= 1;
				
				// The same sum is used for the array length and for m_size, so the two cannot
				// differ.
				m_bPacket		 = new Byte[(UInt16)(head + gamemode + session)];
				
				_head.m_size		= (UInt16)(head + gamemode + session);
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead		= StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset += phead.Length;
				
				m_bPacket[offset]	= NetworkManager.instance.m_bParameter[0];
				offset++;
				
				m_bPacket[offset]	=  0;
				offset++;
				
				Debug.Log("100.gamemode : " + NetworkManager.instance.m_bParameter[0]);
				Debug.Log("100.device : " + this.m_bPacket[offset-1]);
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}
		
		/// <summary>
		/// Builds a 9-byte drone-change request whose body byte, the new drone type, is
		/// m_bParameter[0].
		/// </summary>
		public class CSChangeDrone
		{
			Byte[] m_bPacket;
			
			public CSChangeDrone(UInt16 iCmd)
			{
				PK_T_HEAD _head = new PK_T_HEAD();
				
				int offset		= 0;
				
				// sizeof(PK_T_HEAD)											head
				int head         = Marshal.SizeOf(_head);
				
				int dronType	 = 1;// sizeof(Byte)											dronType
				
				// sizeof(Byte)												(ack_check)
				int session			= 1;
				
				m_bPacket		 = new Byte[(UInt16)(head + dronType + session)];
				
				_head.m_size		= (UInt16)(head + dronType + session);
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead		= StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset				+= phead.Length;
				
				m_bPacket[offset]	= NetworkManager.instance.m_bParameter[0];
				offset++;
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}

		// PCS_WAR_READY								// 레디 요구
		public class CSBattleReady
		{
			/// <summary>
			/// Builds a 9-byte ready request from m_bParameter[0]; the final session byte stays
			/// zero.
			/// </summary>
			Byte[] m_bPacket;
			
			public CSBattleReady(UInt16 iCmd)
			{
				PK_T_HEAD _head = new PK_T_HEAD();
				
				int offset		= 0;
				
				// sizeof(PK_T_HEAD)											head
				int head           = Marshal.SizeOf(_head);
				
				int ready		  = 1;// sizeof(Byte)												ready
				
				// sizeof(Byte)												(ack_check)
				int session        = 1;
				
				UInt16 size       = (UInt16)(head + ready + session);
				
				m_bPacket		  = new Byte[size];
				
				_head.m_size	  = size;
				_head.m_cmd		  = iCmd;
				_head.m_SessionID = 0;
				_head.m_comm	  = 0;
				Byte[] phead      = StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset			  += phead.Length;
				

				m_bPacket[offset] = NetworkManager.instance.m_bParameter[0];
				offset += 1;
			}

			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}

		// PCS_WAR_TIME_HP 								// 계속 요청 되는 (시간 , hp ) min : 10초, max : 30초
		public class CSBattleTimeHp
		{
			/// <summary>
			/// Builds the 9-byte periodic time-and-hp request; its one body byte comes from
			/// m_bParameter[0].
			/// </summary>
			Byte[] m_bPacket;

			public CSBattleTimeHp(UInt16 iCmd)
			{
				PK_T_HEAD _head = new PK_T_HEAD();

				int offset		= 0;
				
				// sizeof(PK_T_HEAD)											head
				int head          = Marshal.SizeOf(_head);

				int value		  = 1;// sizeof(Byte)

				// sizeof(Byte)												(ack_check)
				int session       = 1;
				
				UInt16 size       = (UInt16)(head + value + session);
				
				m_bPacket         = new Byte[size];
				
				_head.m_size      = size;
				_head.m_cmd       = iCmd;
				_head.m_SessionID = 0;
				_head.m_comm      = 0;
				Byte[] phead      = StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset			  += phead.Length;

				m_bPacket[offset] = NetworkManager.instance.m_bParameter[0];
				offset += 1;
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}
		
		/// <summary> client->server </summary>
		public class CSCommand : object
		{
			/// <summary>
			/// Builds the shortest request: the 7-byte header plus one zero session byte, 8 bytes
			/// in all, for commands that send no body.
			/// </summary>
			Byte[] m_bPacket;
			
			public CSCommand(UInt16 iCmd)
			{
				PK_T_HEAD _head = new PK_T_HEAD();
				
				// sizeof(PK_T_HEAD)											head
				int head = Marshal.SizeOf(_head);
				
				// sizeof(Byte)												(ack_check)
				int session = 1;
				
				// 최종 패킷 사이즈
				UInt16 size = (UInt16)(head + session);
				
				m_bPacket = new Byte[size];
				
				_head.m_size = size;
				_head.m_cmd = iCmd;
				_head.m_SessionID = 0;
				_head.m_comm = 0;
				
				Byte[] phead = StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, 0, phead.Length);
			}
			
			public Byte[] Packet
			{
				get { return this.m_bPacket; }
			}
		}
		
		/// <summary>
		/// Builds a 12-byte delete request carrying the item's database number from
		/// m_unParameter[0].
		/// </summary>
		public class CSDeleteItem
		{
			Byte[] m_bPacket;
			
			public CSDeleteItem(UInt16 iCmd)
			{
				Debug.Log("1.CSDeleteItem");
				
				PK_T_HEAD _head = new PK_T_HEAD();
				
				int offset		= 0;
				
				// sizeof(PK_T_HEAD)											head
				int head         = Marshal.SizeOf(_head);
				
				int item_num 	  = 4;// sizeof(UInt32)										item_num
				
				// sizeof(Byte)												(ack_check)
				int session			= 1;
				
				// 최종 패킷 사이즈
				UInt16 size       = (UInt16)(head + item_num + session);
				
				m_bPacket		 = new Byte[size];
				
				_head.m_size		= size;
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead		= StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset += phead.Length;
				
				
				Byte[] nTemp		= BitConverter.GetBytes(NetworkManager.instance.m_unParameter[0]);
				Array.Copy(nTemp, 0, m_bPacket, offset, nTemp.Length);
				offset				+= nTemp.Length;

				Debug.Log("100.DB num : " + NetworkManager.instance.m_unParameter[0]);
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}

		/// <summary>
		/// Builds a 9-byte request whose body byte is m_bParameter[0].
		/// </summary>
		public class CSFlightExperience
		{
			Byte[] m_bPacket;
			
			public CSFlightExperience(UInt16 iCmd)
			{
				PK_T_HEAD _head = new PK_T_HEAD();
				
				int offset		= 0;
				
				// sizeof(PK_T_HEAD)											head
				int head         = Marshal.SizeOf(_head);
				
				int buy_num 	  = 1;// sizeof(Byte)											buy_num
				
				// sizeof(Byte)												(ack_check)
				int session			= 1;
				
				// 최종 패킷 사이즈
				UInt16 size       = (UInt16)(head + buy_num + session);
				
				m_bPacket		 = new Byte[size];
				
				_head.m_size		= size;
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead		= StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset += phead.Length;
				
				m_bPacket[offset]	= NetworkManager.instance.m_bParameter[0];
				offset				+= 1;
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}

	
		/// <summary> client->server </summary>
		public class CSBuyGold
		{
			/// <summary>
			/// Builds a 9-byte purchase request whose body byte, the buy number, is
			/// m_bParameter[0].
			/// </summary>
			Byte[] m_bPacket;
			
			public CSBuyGold(UInt16 iCmd)
			{
				PK_T_HEAD _head = new PK_T_HEAD();
				
				int offset		= 0;
				
				// sizeof(PK_T_HEAD)											head
				int head         = Marshal.SizeOf(_head);
				
				int buy_num 	 = 1;// sizeof(Byte)											buy_num
				
				// sizeof(Byte)												(ack_check)
				int session      = 1;
				
				// 최종 패킷 사이즈
				UInt16 size       = (UInt16)(head + buy_num + session);
				
				m_bPacket		 = new Byte[size];
				
				_head.m_size		= size;
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead		= StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset += phead.Length;
				
				m_bPacket[offset]	= NetworkManager.instance.m_bParameter[0];
				offset				+= 1;
				
				Debug.Log("100. buy num : " + NetworkManager.instance.m_bParameter[0]);
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}

		/// <summary>
		/// Builds a 13-byte purchase request: the product number from m_unParameter[0] as 4 bytes,
		/// then the cash type from m_bParameter[0].
		/// </summary>
		public class CSBuyItemNew
		{
			Byte[] m_bPacket;
			
			public CSBuyItemNew(UInt16 iCmd)
			{
				PK_T_HEAD _head = new PK_T_HEAD();
				
				int offset		= 0;
				
				// sizeof(PK_T_HEAD)											head
				int head         = Marshal.SizeOf(_head);
				
				int product_num  = 4;// sizeof(UInt32)											product_num
				int cash_type		= 1;// sizeof(Byte)											cash_type
				
				// sizeof(Byte)												(ack_check)
				int session			= 1;
				
				// 최종 패킷 사이즈
				UInt16 size       = (UInt16)(head + product_num + cash_type + session);
				
				m_bPacket		 = new Byte[size];
				
				_head.m_size		= size;
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead		= StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset += phead.Length;
				
				Byte[] nTemp		= BitConverter.GetBytes(NetworkManager.instance.m_unParameter[0]);
				Array.Copy(nTemp, 0, m_bPacket, offset, nTemp.Length);
				offset += nTemp.Length;
				
				m_bPacket[offset]	= NetworkManager.instance.m_bParameter[0];
				offset				+= 1;
				
				Debug.Log("100.product num : " + NetworkManager.instance.m_unParameter[0]);
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}

		/// <summary>
		/// Builds a 17-byte request: a type byte from m_bParameter[0], then two uints from
		/// m_unParameter[0] and m_unParameter[1], then the zero session byte.
		/// </summary>
		public class CSItemHeal
		{
			Byte[] m_bPacket;

			public CSItemHeal(UInt16 iCmd)
			{
				Debug.Log("1.CSItemHeal : " + iCmd);

				PK_T_HEAD _head = new PK_T_HEAD();

				int offset		= 0;

				// sizeof(PK_T_HEAD)											head
				int head         = Marshal.SizeOf(_head);

				int item_type		= 1;// sizeof(Byte)
				int user			= 4;// sizeof(UInt32)
				int value			= 4;// sizeof(UInt32)

				// sizeof(Byte)												(ack_check)
				int session			= 1;

				// 최종 패킷 사이즈
				UInt16 size       = (UInt16)(head + item_type + user + value + session);

				m_bPacket		 = new Byte[size];

				_head.m_size		= size;
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead		= StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset += phead.Length;

				m_bPacket[offset]	= NetworkManager.instance.m_bParameter[0];
				offset				+= 1;

				Byte[] nTemp		= BitConverter.GetBytes(NetworkManager.instance.m_unParameter[0]);
				Array.Copy(nTemp, 0, m_bPacket, offset, nTemp.Length);
				offset				+= nTemp.Length;

				Byte[] nTemp2		= BitConverter.GetBytes(NetworkManager.instance.m_unParameter[1]);
				Array.Copy(nTemp2, 0, m_bPacket, offset, nTemp2.Length);
				offset				+= nTemp2.Length;
			}

			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}

		/// <summary>
		/// Builds a 14-byte slot-equip request: body mode byte, slot byte, then the item number as
		/// a ushort. Only 11 of the 14 bytes are written.
		/// </summary>
		public class CSItemQuickSlotIn
		{
			Byte[] m_bPacket;
			
			public CSItemQuickSlotIn(UInt16 iCmd)
			{
				Debug.Log("1.CSItemQuickSlotIn : " + iCmd);
				
				PK_T_HEAD _head = new PK_T_HEAD();
				
				int offset		= 0;
				
				// sizeof(PK_T_HEAD)											head
				int head         = Marshal.SizeOf(_head);
				
				int item_num 	  = 4;// 	sizeof(UInt32)											item_num
				
				int fly_drive		= 1;// sizeof(Byte)											fly_drive
				int slot_num		= 1;// sizeof(Byte)											slot_num
				
				// sizeof(Byte)												(ack_check)
				int session			= 1;
				
				// 최종 패킷 사이즈
				UInt16 size       = (UInt16)(head + item_num + slot_num + fly_drive + session);
				
				m_bPacket		 = new Byte[size];
				
				_head.m_size		= size;
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead		= StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset += phead.Length;

				m_bPacket[offset]	= NetworkManager.instance.m_bParameter[0];
				offset				+= 1;
				
				m_bPacket[offset]	= NetworkManager.instance.m_bParameter[1];
				offset				+= 1;
				
				// The explicit cast keeps only the low 16 bits in C#'s default unchecked context.
				// For example, 70000 becomes 4464 on the wire.
				ushort iSlotItemNum = (ushort)NetworkManager.instance.m_unParameter[0];
				Byte[] nTemp 		= BitConverter.GetBytes(iSlotItemNum);
				Array.Copy(nTemp, 0, m_bPacket, offset, nTemp.Length);
				offset				+= nTemp.Length;

				Debug.Log("100.slot num : " + NetworkManager.instance.m_bParameter[1]);
				Debug.Log("100.item num : " + NetworkManager.instance.m_unParameter[0]);
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}

		/// <summary>
		/// Builds a 10-byte slot-clear request: body mode byte from m_bParameter[0], then slot byte
		/// from m_bParameter[1].
		/// </summary>
		public class CSItemQuickSlotOut
		{
			Byte[] m_bPacket;
			
			public CSItemQuickSlotOut(UInt16 iCmd)
			{
				Debug.Log("1.CSItemQuickSlotOut : " + iCmd);
				
				PK_T_HEAD _head = new PK_T_HEAD();
				
				int offset		= 0;
				
				// sizeof(PK_T_HEAD)											head
				int head         = Marshal.SizeOf(_head);

				int fly_drive		= 1;// sizeof(Byte)											fly_drive
				int slot_num		= 1;// sizeof(Byte)											slot_num
				
				// sizeof(Byte)												(ack_check)
				int session			= 1;
				
				
				// 최종 패킷 사이즈
				UInt16 size       = (UInt16)(head + fly_drive + slot_num + session);
				
				m_bPacket		 = new Byte[size];
				
				_head.m_size		= size;
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead		= StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset				+= phead.Length;


				m_bPacket[offset]	= NetworkManager.instance.m_bParameter[0];
				offset				+= 1;
				
				m_bPacket[offset]	= NetworkManager.instance.m_bParameter[1];
				offset				+= 1;
				
				Debug.Log("100.slot num : " + NetworkManager.instance.m_bParameter[1]);
			}
			
			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}

		/// <summary>
		/// Builds an 18-byte attack report: damage uint from m_unParameter[0], item ushort from
		/// m_ushortParameter[0], target uint from m_unParameter[1], then the zero session byte.
		/// </summary>
		public class CSUnderAttack
		{
			Byte[] m_bPacket;

			public CSUnderAttack(UInt16 iCmd)
			{
				Debug.Log("1.CSUnderAttack");

				PK_T_HEAD _head = new PK_T_HEAD();

				int offset		= 0;

				// sizeof(PK_T_HEAD)											head
				int head         = Marshal.SizeOf(_head);

				int damage			= 4;// sizeof(UInt32)										damage
				int item			= 2;// sizeof(UInt16)										item
				int user			= 4;// sizeof(UInt32)										user

				// sizeof(Byte)												(ack_check)
				int session			= 1;

				// 최종 패킷 사이즈
				UInt16 size       = (UInt16)(head + damage + item + user + session);

				m_bPacket		 = new Byte[size];

				_head.m_size		= size;
				_head.m_cmd			= iCmd;
				_head.m_SessionID	= 0;
				_head.m_comm		= 0;
				Byte[] phead		= StructureToByte(_head);
				Array.Copy(phead, 0, m_bPacket, offset, phead.Length);
				offset += phead.Length;

				Byte[] damageTemp	= BitConverter.GetBytes(NetworkManager.instance.m_unParameter[0]);
				Array.Copy(damageTemp, 0, m_bPacket, offset, damageTemp.Length);
				offset				+= damageTemp.Length;

				// The item is taken from the ushort parameter array, so it fills exactly the 2
				// bytes counted for it.
				Byte[] itemTemp		= BitConverter.GetBytes(NetworkManager.instance.m_ushortParameter[0]);
				Array.Copy(itemTemp, 0, m_bPacket, offset, itemTemp.Length);
				offset				+= itemTemp.Length;

				Byte[] userTemp		= BitConverter.GetBytes(NetworkManager.instance.m_unParameter[1]);
				Array.Copy(userTemp, 0, m_bPacket, offset, userTemp.Length);
				offset				+= userTemp.Length;

				Debug.Log("damage : " + NetworkManager.instance.m_unParameter[0]);
				Debug.Log("skill : " + NetworkManager.instance.m_bParameter[0]);
				Debug.Log("userIndex : " + NetworkManager.instance.m_unParameter[1]);
			}

			public Byte[] Packet
			{
				get{ return this.m_bPacket;}
			}
		}
	}
}
