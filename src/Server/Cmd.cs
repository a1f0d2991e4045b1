/*
 * Base for commands the client sends to the game server through Env.telbeto. A subclass builds its
 * request with BuildRequest, a caller calls Send, and then polls Update until the message
 * completes. Update decodes the payload with BuildResponse and runs HandleSucceed and then
 * HandleResponse, or it marks the command Failed and runs HandleError. CheckPlayStatesSync sends a
 * Cmd_load and compares the loaded play state with playStateSnapshot before it completes the
 * command the same way; while cmdSync exists, Update does nothing. ForceSucceed completes
 * Directive commands locally through HandleDefaultResponse.
 */
namespace Server {
using System;
using Game;
using Zenmetor.JSON;
using zenmetor.Telbeto;

public abstract class Cmd {

	/* Data model */
	private static int globalMsgIndex = 0;
	protected CmdRequest request;
	protected object response;
	protected string responseJSONed;
    public CmdState state;
    
    public System.DateTime queuedTime;
    public System.DateTime succeededTime;
    
    /* Telbeto */
    public zenmetor.Telbeto.CustomGameServerMessageMessage telbetoCGSMessage;
    
    /* Play state sync */
    private Cmd_load cmdSync;
    private PlayState playStateSnapshot;
    private bool syncingPlayState;
    
    /* ------ Abstraction ------ */
    public CmdFlow flow { get { return this.GetFlow(); }}

    public virtual bool IsPlayStateSynchronizationRequired() {
        return true;
    }

    /* Shared general methods */
    protected void BuildRequest(CmdRequest request) {
        this.request = request;
        this.request.id = globalMsgIndex++;
    }

    /* Cmd life cycle */
    public void Send() {
		this.state = CmdState.SentAndWaitingForResponse;
        this.telbetoCGSMessage = Env.telbeto.SendCGSMessage(this.GetRequestJSONed());
    }
    
    public void ReSend() {
		this.state = CmdState.SentAndWaitingForResponse;
        // Clears the flag that CheckPlayStatesSync sets; the existing message object is resent
        // rather than a new request being encoded.
        this.syncingPlayState = false;
        this.telbetoCGSMessage.Resend();
    }
    
    public void Update() {
        
        /* While syncingPlayState we don't want to execute main logic of this cmd */
        if (this.telbetoCGSMessage != null && this.telbetoCGSMessage.complete && this.cmdSync == null) {
		
            /* Build response to base class */
            this.responseJSONed = (string)this.telbetoCGSMessage.response.payload;
            // The raw payload serves as the response at first and is replaced by the decoded
            // object only on success, so a failed command keeps the raw payload in response.
            this.response = this.telbetoCGSMessage.response.payload;
				
            /* Whether it worked or not, handle it */
            if (this.telbetoCGSMessage.succeeded) {
                
                this.state = CmdState.ReceivedResponse;
                this.succeededTime = Env.playTime.UtcNow;
                this.response = this.BuildResponse((string)this.telbetoCGSMessage.response.payload);
                // HandleSucceed receives the raw server response before HandleResponse, which the
                // subclasses use to pass the decoded response to their callbacks.
                this.HandleSucceed(this.telbetoCGSMessage.response);
                this.HandleResponse();
                
			} else {
                
				this.state = CmdState.Failed;
                string errMsg = "CGS CMD ERROR | Command: " + this.GetType().Name + " | Description: " + this.telbetoCGSMessage.response.description + " | Request: " + this.GetRequestJSONed();
                this.HandleError(this.telbetoCGSMessage.response);
			}
        }
    }

    private void CheckPlayStatesSync() {

        syncingPlayState = true;
        
        cmdSync = new Cmd_load(new Cmd_load.Request.Parameters());
        cmdSync.OnResponse = delegate(Cmd_load.Response loadResponse) {
            
            PlayStateTransferable playStateTransferable = loadResponse.data;
            PlayState playStateResult = playStateTransferable.Deploy(Env.play.reference);

            // On a mismatch, the server's reply is rewritten into a RESOLVE_CONFLICT_ERROR before
            // HandleError runs, so callers see a conflict instead of a success.
            StateComparator.Resolution syncResolution = StateComparator.CompareStates(this.playStateSnapshot, playStateResult);
            
            if (!syncResolution.synced) {

                this.state = CmdState.Failed;
                string errMsg = "CGS CMD SYNC ERROR | Command: " + this.GetType().Name + " | Request: " + this.GetRequestJSONed();
                this.telbetoCGSMessage.response.description = "CGS_FAILURE: PlayState unsynced";
                this.telbetoCGSMessage.response.errorType = ErrorType.RESOLVE_CONFLICT_ERROR;
                this.HandleError(this.telbetoCGSMessage.response);
                
            } else {
                    
                this.state = CmdState.ReceivedResponse;
                this.succeededTime = Env.playTime.UtcNow;
                this.response = this.BuildResponse((string)this.telbetoCGSMessage.response.payload);
                this.HandleSucceed(this.telbetoCGSMessage.response);
                this.HandleResponse();
            }
        };

        cmdSync.Send();
    }
    
    public string GetPrintout() {
        string printout = "CGS REQUEST: " + this.GetRequestJSONed();
        // The response part appears only after Update has set a response, and it prints the raw
        // JSON text rather than the decoded object.
        if (this.response != null) printout += " | CGS RESPONSE: " + this.responseJSONed;
        return printout;
    }
    
    public void Terminate() {
		if (this.telbetoCGSMessage != null) this.telbetoCGSMessage.Cancel();
	}

    public void ForceSucceed() {
        
        // The flow check comes first, so a non-Directive command throws here before anything is
        // cancelled.
        if (this.flow != CmdFlow.Directive) throw new Exception("Cannot be used for non CmdFlow.Directive commands");
        
        // Throws if the command was never sent, because telbetoCGSMessage is still null then.
        this.telbetoCGSMessage.Cancel();
        this.state = CmdState.ReceivedResponse;
        this.succeededTime = Env.playTime.UtcNow;
        // The base HandleDefaultResponse throws, so each Directive subclass has to override it to
        // supply a default response.
        this.HandleDefaultResponse();
    }

    /* ------ Object model requirements ------ */
    protected abstract CmdFlow GetFlow();
    protected abstract object BuildResponse(string response);
    public abstract string GetCode();
    
    /* ------ Optional methods ------ */
    protected virtual void HandleResponse() { }
    protected virtual void HandleError(CustomGameServerMessageResponse response) { }
    protected virtual void HandleSucceed(CustomGameServerMessageResponse response) { }
    protected virtual void HandleDefaultResponse() { throw new Exception("Should only be handled by CmdFlow.Directive commands"); }
    
    public CmdRequest GetRequest() { return request; }
    /// <summary>
    /// The inner cast to T throws InvalidCastException when the request is of another type; the
    /// result is the same object, typed as CmdRequest.
    /// </summary>
    public CmdRequest GetRequest<T>() where T : CmdRequest { return (CmdRequest)(T)request; }
    
    public string GetRequestJSONed() { return JSONCodec.Encode(request); }
    public object GetResponse() { return response; }
    
    public virtual string GetStatusMessage() {
        return null;
    }
    
    public string GetName() {
        // Removes every occurrence of the prefix, so Cmd_changeNickname gives changeNickname.
        return this.GetType().Name.Replace("Cmd_", string.Empty);
    }
    
    /* Shared command request definition model */
	public class Parameters {
		public string version;

		public Parameters() {
			// Every parameters object is stamped with Env.version when it is constructed, so each
			// subclass request carries the version without setting it.
			this.version = Env.version;
		}
	}
}

/* Shared command request definition model */
public class CmdRequest {
    public int id;
}
}
