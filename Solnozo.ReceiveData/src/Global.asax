<%@ Application Inherits="Solnozo.ReceiveData.Global" Language="C#" %>
