// Stand-in for the Skype for Business client and its Lync 2013 SDK (Microsoft.Lync.Model).
// The client is driven by a text file named by the environment variable LYNC_CLIENT_FILE,
// holding one line "<ClientState> <ContactAvailability>", for example "SignedIn Busy".
// With no variable or no file the client is not running. The file is read again about twice
// a second, and the changes are raised as the client's events on the client's own thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Microsoft.Lync.Model
{
    public enum ClientState { SignedOut, SigningIn, SignedIn, SigningOut, ShuttingDown }

    public enum ContactAvailability { Free, FreeIdle, Busy, BusyIdle, DoNotDisturb, TemporarilyAway, Away, Offline }

    public enum ContactInformationType { Availability }

    public class ClientNotFoundException : Exception
    {
    }

    public class ClientStateChangedEventArgs : EventArgs
    {
        public ClientState NewState { get; internal set; }
    }

    public class ContactInformationChangedEventArgs : EventArgs
    {
        public IList<ContactInformationType> ChangedContactInformation { get; internal set; }
    }

    public class Contact
    {
        internal ContactAvailability Availability;

        public event EventHandler<ContactInformationChangedEventArgs> ContactInformationChanged;

        public object GetContactInformation(ContactInformationType type)
        {
            return Availability;
        }

        internal void RaiseAvailabilityChanged()
        {
            ContactInformationChanged?.Invoke(this, new ContactInformationChangedEventArgs
            {
                ChangedContactInformation = new[] { ContactInformationType.Availability }
            });
        }
    }

    public class Self
    {
        public Contact Contact { get; } = new Contact();
    }

    public class LyncClient
    {
        private readonly string clientFile;

        public ClientState State { get; private set; }

        public Self Self { get; } = new Self();

        public event EventHandler<ClientStateChangedEventArgs> StateChanged;

        private LyncClient(string clientFile)
        {
            this.clientFile = clientFile;
            Read();
            new Thread(Watch) { IsBackground = true }.Start();
        }

        public static LyncClient GetClient(bool sideBySide)
        {
            string clientFile = Environment.GetEnvironmentVariable("LYNC_CLIENT_FILE");
            if (clientFile == null || !File.Exists(clientFile))
            {
                throw new ClientNotFoundException();
            }
            return new LyncClient(clientFile);
        }

        private void Watch()
        {
            while (true)
            {
                Thread.Sleep(500);
                ClientState oldState = State;
                ContactAvailability oldAvailability = Self.Contact.Availability;
                Read();
                if (State != oldState)
                {
                    StateChanged?.Invoke(this, new ClientStateChangedEventArgs { NewState = State });
                }
                if (Self.Contact.Availability != oldAvailability)
                {
                    Self.Contact.RaiseAvailabilityChanged();
                }
            }
        }

        private void Read()
        {
            try
            {
                string[] words = File.ReadAllText(clientFile).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                ClientState state = (ClientState)Enum.Parse(typeof(ClientState), words[0]);
                Self.Contact.Availability = (ContactAvailability)Enum.Parse(typeof(ContactAvailability), words[1]);
                State = state;
            }
            catch (Exception)
            {
                // A missing, half-written or unknown line leaves the client as it was.
            }
        }
    }
}
