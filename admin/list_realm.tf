<html>
<head>
<title>fenvozo administration - %field_name%</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>%field_name%</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="%form_name%">
<div class="toolbar">
<input type="submit" name="action" value="Server">
<input type="submit" name="action" value="Socket">
<input type="submit" name="action" value="Work Group">
<input type="submit" name="action" value="Servlets">
<input type="submit" name="action" value="Servlet Contexts">
<input type="submit" name="action" value="Aliases">
<input type="submit" name="action" value="Mime Types">
<input type="submit" name="action" value="Locales">
<input type="submit" name="action" value="Virtual Hosts">
<input type="submit" name="action" value="Messages">
<input type="submit" name="action" value="Pools">
<input type="submit" name="action" value="Realms">
<input type="submit" name="action" value="Users">
<input type="submit" name="action" value="Computers">
<input type="submit" name="action" value="Groups">
<input type="submit" name="action" value="Rights">
<input type="submit" name="action" value="ACLs">
<input type="submit" name="action" value="Resources">
<input type="submit" name="action" value="Logger">
<input type="submit" name="action" value="Templates">
<input type="submit" name="action" value="Archives">
<input type="submit" name="action" value="Session">
<input type="submit" name="action" value="Filesys">
</div>
<div class="error">%error_message%</div>
<p>Realm %realm%: <select name="realms">
%realms%</select> <input type="submit" name="action" value="Change"></p>
<p><select name="key" size="15">
%list%</select></p>
<p>
<input type="submit" name="action" value="Add">
<input type="submit" name="action" value="Edit">
<input type="submit" name="action" value="Remove">
</p>
<p>
<input type="submit" name="action" value="Save">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
