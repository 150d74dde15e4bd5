<%@ Application Inherits="Solnozo.Administrator.Global" Language="C#" %>
